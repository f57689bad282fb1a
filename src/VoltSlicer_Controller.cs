/*
 * Builds up a special-attack charge while the player stays in chargeState and holds soft attack.
 * The timer grows with speedFactor-scaled time, and particles play during the hold. Past
 * chargeTime, canDoSpecial becomes true.
 */
using UnityEngine;

public class VoltSlicer_Controller : Katana_Controller {

	public float chargeTime = 0.5f;
	public CharacterState chargeState;
	private float chargeTimer;
	public ParticleSystem chargeParticles;

	public bool canDoSpecial;
	
	public override void UpdatePart() {
		base.UpdatePart();

		if(!isCollectible && canDoSpecialAttack && Level_Controller.player.currentState == chargeState) {
			if(GameInput.IsPressed(InputButton.AttackSoft)) {
				// Releasing the button stops the particles but keeps the timer. Only leaving this
				// branch resets it.
				chargeTimer += Time.deltaTime * Level_Controller.player.speedFactor;

				if(!chargeParticles.isPlaying) {
					chargeParticles.Play();
				}
			} else {
				if(chargeParticles.isPlaying) {
					chargeParticles.Stop();
				}
			}

			if(chargeTimer > chargeTime) {
				canDoSpecial = true;
			}
		} else {
			if(chargeParticles.isPlaying) {
				chargeParticles.Stop();
			}
			chargeTimer = 0;
			canDoSpecial = false;
		}
	}
}
