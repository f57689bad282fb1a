/*
 * Player snare that works like the enemy version. It scales speedFactor by slowFactor, extends an
 * existing snare instead of stacking, and lifts the slow while the current state is in
 * statesToNotSlow. Each update it tints every child MeshRenderer's material with modColor, and it
 * resets them to white on end.
 */
using UnityEngine;

public class Slowdown_Modifier : Player_Modifier {
	[SerializeField]
	[EnumFlags]
	private CharacterState.StateType statesToNotSlow = CharacterState.StateType.HIT_STUN | CharacterState.StateType.KNOCKED_DOWN | CharacterState.StateType.DEATH;
	[SerializeField]
	private float slowFactor = 0.65f;
	private bool onHold = true;
	public Color modColor = Color.white;
	public override void DoInit (Player_CharacterController player) {
		// onHold starts true, so the first init applies the slow, and later calls skip it.
		if(onHold){
			onHold = false;
			Slowdown_Modifier affectedMod = null;
			float minTime = 100000;
			// Check to see if another snare is already applied to this character
			foreach(Player_Modifier mod in player.modifiers){
                if (mod.GetType() == this.GetType() && mod != this)
                {
                    Slowdown_Modifier smod = (Slowdown_Modifier)mod;
					if(smod.slowFactor < 1){
						minTime = mod.timeEllapsed;
						affectedMod = smod;
					}
				}
			}
			if(affectedMod != null){
				affectedMod.modifierLength = minTime + modifierLength;
				slowFactor = 1;
			}
			// Example: a speedFactor of 1 becomes 0.65, and multiplying by 1/0.65 later restores
			// it to 1.
			player.speedFactor *= slowFactor; // Multiply into current speed
		}
	}

	public override void DoUpdate (Player_CharacterController player) {
        if (FlagsHelper.IsSet(statesToNotSlow, player.currentState.stateType))
        {
            if(!onHold){
				onHold = true;
				player.speedFactor *= 1/slowFactor;
			}
		}else{
			if(onHold){
				onHold = false;
				player.speedFactor *= slowFactor;
			}
		}
        foreach( MeshRenderer renderer in player.GetComponentsInChildren<MeshRenderer>()){
            // Reading .material gives each renderer its own material instance, so the tint leaves
            // shared materials unchanged.
            renderer.material.color = modColor;
        }

	}

	public override void DoEnd (Player_CharacterController player) {
		if(!onHold){
			onHold = true;
			player.speedFactor *= 1/slowFactor;
		}
        foreach (MeshRenderer renderer in player.GetComponentsInChildren<MeshRenderer>())
        {
            renderer.material.color = Color.white;
        }
    }
}
