/*
 * A shield on an enemy's head that absorbs hits. A hit at or above strengthToAutomaticBreak, or
 * the hit that takes hitpoints to zero, knocks the enemy down and breaks the shield; weaker hits
 * stun the enemy. Every block plays a sound and a block effect halfway between the shield and a
 * point one unit above the player, then returns true.
 */
using UnityEngine;

public class FlyBoy_Head_Blocker : HitBlocker
{
	public float hitpoints = 3;
	
	public CombatSystem.Hit_Strength strengthToAutomaticBreak;
	
	public EnemyPart part;
	
	public ParticleSystem particles;
	
	public Pool.ParticlePool breakParticles;
		
	public override bool DoBlock(Player_CharacterController player, CombatSystem.Hit_Strength strength, bool hitStun = true)
	{
		if (strength >= strengthToAutomaticBreak)
		{
			part.transform.parent.GetComponent<Enemy_CharacterController>().SetKnockDown();
			BreakShield(player);
		}
		else
		{
		// With the default of 3 points, the third weaker hit breaks the shield.
		hitpoints -= 1f;
		if (hitpoints <= 0)
		{
		part.transform.parent.GetComponent<Enemy_CharacterController>().SetKnockDown();
		BreakShield(player);
		}
		else
		{
		part.transform.parent.GetComponent<Enemy_CharacterController>().SetHitStun();
		}
		}
		MainAudioController.PlaySound(Audio.SoundType.Block,player.transform.position + player.transform.up + (transform.position - player.transform.position - player.transform.up)/ 2);
		
		
		CombatSystem.PlayBlock(player.transform.position + player.transform.up + (transform.position - player.transform.position - player.transform.up)/ 2, CombatSystem.hit_Pause);
		return true;
	}
	
	private void BreakShield(Player_CharacterController player)
	{
		Destroy(gameObject);
		// Detaching the particles lets them keep playing after Unity destroys this object at the
		// end of the frame.
		particles.transform.parent = null;
		particles.Simulate(0.0005f,true);
		particles.Play();
		
		Level_Controller._instance.HitPause(CombatSystem.hit_Pause);
		breakParticles.Play(player.transform.position + player.transform.up + (transform.position - player.transform.position - player.transform.up)/ 2, Color.red);
	}
}
