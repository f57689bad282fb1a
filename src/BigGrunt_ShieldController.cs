/*
 * Drives the shield animation from the enemy's current state on each physics step. In a listed
 * shield-open state it plays the open clip and holds knockdown on the armored modifier. In other
 * states it plays the close clip and releases the hold only once that clip has finished.
 */
using UnityEngine;

public class BigGrunt_ShieldController : EnemyPart {


	public EnemyState[] shieldOpenStates;

	Enemy_Armored_Modifier mod;

	public AnimationClip openAnim;
	public AnimationClip closeAnim;

	public Animation anmation;

	void FixedUpdate ()
	{

		// The modifier is found lazily on the first step, and its speed factor is set to 1 at that
		// point; this needs an Enemy_Armored_Modifier among the enemy's children.
		if (mod == null) {
			mod = enemy.GetComponentInChildren<Enemy_Armored_Modifier>();
			mod.changeSpeedFactor(enemy, 1f);
		}

		if (pbUtil.Contains<EnemyState> (shieldOpenStates, enemy.currentState)) {

			if(!anmation.IsPlaying(openAnim.name)){
				anmation.Play(openAnim.name);
			}

			mod.holdKnockDown = true;

		} else {

			if(!anmation.IsPlaying(closeAnim.name)){
				anmation.Play(closeAnim.name);
			}

			// normalizedTime of 1 or more means the close clip has played through, so knockdown
			// stays held until the shield is fully shut.
			if(anmation[closeAnim.name].normalizedTime >= 1)
				mod.holdKnockDown = false;
		}
	}
}
