/*
 * Adds an upgrade-gated bonus to a standard katana attack. On each attack start, the regular
 * attacks are always armed. When the Katana_Controller on the same object reports
 * canDoSpecialAttack, the extra attacks are also armed, and the particles and sound are played.
 * Those extra attacks then advance each frame with the attack's progress fraction.
 */
using UnityEngine;

public class FireSlicer_SpecialAttack : Katana_StandardAttack_State 
{
	public Player_Attack[] specialAttacks;
	public ParticleSystem specialParticles;
	public AudioClip specialSound;
		
	public override void AwakeBehaviour()
	{
		base.AwakeBehaviour();
		// A zero base duration is replaced with -1 before the rest of setup.
		if (duration.Base == 0) duration.Base = -1;	
		// One speed slot per animation entry.
		animationsSpeeds = new float[animations.Length];
		
		foreach(Player_Attack a in attacks)
		{
			a.AwakeAttack();
		}
		
		foreach(Player_Attack a in specialAttacks)
		{
			a.AwakeAttack();
		}
	}
	
	public override void SetAttack()
	{
		base.SetAttack();
		foreach(Player_Attack a in attacks)
		{
			a.enabled = true;			
			a.SetAttack(CharacterState.player);
		}
		if(GetComponent<Katana_Controller>().canDoSpecialAttack)
		{
			foreach(Player_Attack a in specialAttacks)
			{
				a.enabled = true;			
				a.SetAttack(CharacterState.player);
			}
			specialParticles.Play();
			// The clip is wrapped in a one-element array because PlaySound takes a list of clips.
			PlaySound(CharacterState.player.audioSource, new AudioClip[]{specialSound}, StartAudio);
		}
	}
	
	public override void UpdateBehaviour()
	{
		base.UpdateBehaviour();
		if(GetComponent<Katana_Controller>().canDoSpecialAttack)
		{
			foreach(Player_Attack a in specialAttacks)
			{
				// Progress fraction: 0.3 seconds into a 0.6-second attack passes 0.5.
				a.UpdateAttack(this.currentTimeInOperation / duration);			
			}
		}
	}
}
