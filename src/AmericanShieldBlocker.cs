/*
 * Blocks incoming hits for the shield. Hits from enemies always count as blocked: the shield
 * reacts, a sound plays and the enemy is stunned. If the shield is parrying, the enemy also gets a
 * parry modifier. Otherwise the player is stunned too if the hit beats the shield's block
 * strength.
 */
using UnityEngine;

public class AmericanShieldBlocker : HitBlocker {


	public AmericanShield lid;

	public GameObject particles;
    public AudioClip[] blockSound;

	public override bool  DoBlock (Player_CharacterController player, CombatSystem.Hit_Strength strength,bool hitStun = true)
	{
		// Player-sourced hits are never blocked: this returns false.
		return false;
	}

	public override bool DoBlock (Enemy_CharacterController enemy, CombatSystem.Hit_Strength strength)
	{
		lid.DoBlock();
        PlaybockSound();
		if(lid.isParrying){
			enemy.SetHitStun();
			// The effect appears halfway between the enemy's raised position and this blocker.
			CombatSystem.PlayParry(enemy.transform.position + enemy.transform.up+(transform.position-enemy.transform.position-enemy.transform.up)/2f, CombatSystem.hit_Pause);
			Lid_Parry_Modifier mod;
			// An enemy that already carries the modifier has it re-initialized. Otherwise one is
			// added, given the particle effect and registered.
			if(enemy.GetComponent<Lid_Parry_Modifier>()){
				mod = enemy.GetComponent<Lid_Parry_Modifier>();
				enemy.GetComponent<Lid_Parry_Modifier>().InitializeModifier(enemy);
			}else{
				enemy.gameObject.AddComponent<Lid_Parry_Modifier>();
				mod = enemy.GetComponent<Lid_Parry_Modifier>();
				mod.modifier_Particle = particles;
				enemy.AddModifier(mod);
			}

		}else{
			enemy.SetHitStun();
			// Hits stronger than the upgradable block strength stagger the player even though they
			// are blocked.
			if(strength>lid.strengthToBlock){
				Level_Controller.player.SetHitStun();
			}
			CombatSystem.PlayBlock(enemy.transform.position + enemy.transform.up+(transform.position-enemy.transform.position-enemy.transform.up)/2f, CombatSystem.hit_Pause);
		}
		return true;
	}
	
	protected void PlaybockSound(){
		if(blockSound!=null)
			Level_Controller.player.currentState.PlaySound(Level_Controller.player.audioSource,blockSound,Level_Controller.player.currentState.StartAudio);
	}
}
