/*
 * Serializable inspector data for one room variant: main object, weight, extra geometry, enemy
 * spawners and insertors, fog and ambient gradients, two fog densities, skybox and candidate
 * lights.
 */
using static LevelLoader;
using System;
using UnityEngine;

[Serializable]
public class PossibleGeometries {
    public GameObject main;

    public int weight = 1;
    
    public GameObject[] geometries;

    public EnemySpawner[] enemySpawners;

    public Enemy_Insertor_Room[] invalidInsertors;
    public Enemy_Insertor_Room[] extraInsertors;

    public Gradient FogColor;
    
    public float FogDensity1;
    public float FogDensity2;

    public Gradient AmbientColor;
    public Material skybox;

    public GameObject[] possible_Lights;
}
