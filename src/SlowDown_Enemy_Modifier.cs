/*
 * Enemy snare that multiplies speedFactor by slowFactor while active and tints the enemy. The slow
 * is lifted during death, knockdown and hit stun. onHold records whether the slow is currently
 * lifted, so each multiply is paired with its inverse.
 */
using UnityEngine;

public class SlowDown_Enemy_Modifier : Enemy_Modifier {
	public float slowFactor = 0.65f;
	private bool onHold = true;
	public Color modColor = Color.white;
	public override void DoInit (Enemy_CharacterController enemy) {
		if(onHold){
			onHold = false;
			SlowDown_Enemy_Modifier affectedMod = null;
			float minTime = 100000;
			// Check to see if another snare is already applied to this character
			foreach(Enemy_Modifier mod in enemy.modifiers){
				// When another slow of this type is already on the enemy, that one is extended
				// instead of a second slow being stacked.
				if(mod.GetType() == this.GetType() && mod != this){
					SlowDown_Enemy_Modifier smod = (SlowDown_Enemy_Modifier)mod;
					if(smod.slowFactor < 1){
						minTime = mod.timeEllapsed;
						affectedMod = smod;
					}
				}
			}
			if(affectedMod != null){
				// Example: an existing snare 3 into its run plus a new one of length 4 ends up
				// with length 7. This one then becomes a no-op with a factor of 1.
				affectedMod.modifierLength = minTime + modifierLength;
				slowFactor = 1;
			}
			enemy.speedFactor *= slowFactor; // Multiply into current speed
		}
	}

	public override void DoUpdate (Enemy_CharacterController player) {
		if(player.currentState.type == EnemyState.StateType.DEATH || player.currentState.type == EnemyState.StateType.KNOCKED_DOWN || player.currentState.type == EnemyState.StateType.HIT_STUN){
			if(!onHold){
				onHold = true;
				// Dividing back out restores the speed that the slow took away.
				player.speedFactor *= 1/slowFactor;
			}
		}else{
			if(onHold){
				onHold = false;
				player.speedFactor *= slowFactor;
			}
		}
		player.SetMaterialColor(modColor);
	}

	public override void DoEnd (Enemy_CharacterController player) {
		if(!onHold){
			onHold = true;
			player.speedFactor *= 1/slowFactor;
		}
		player.SetMaterialColor(Color.white);
	}
}
