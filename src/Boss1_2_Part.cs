/*
 * Adds no members to EnemyPart; it only gives these parts a distinct type.
 */
using UnityEngine;

public class Boss1_2_Part : EnemyPart
{
}
