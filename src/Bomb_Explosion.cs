/*
 * Plays the particle burst, then has CombatSystem hit everything on explosionLayers within
 * explosionSize of this object, using dm, attack_Strength and attack_Type.
 */
using UnityEngine;

public class Bomb_Explosion : MonoBehaviour {

	public ParticleSystem particles;
	public LayerMask explosionLayers;
	public CombatSystem.Hit_Strength attack_Strength;
	public CombatSystem.Damage_Type attack_Type;
	public float explosionSize = 2.0f;
	public int dm = 1;

	public void Explode()
	{
		particles.Simulate(0.0005f);	
		particles.Play();

		CombatSystem.DoEnemyExplosion(transform.position, explosionSize, dm, attack_Strength, attack_Type, explosionLayers);
	}
}
