/*
 * Player modifier that punishes evading. Any evade is cut off with hit stun if grounded, or a
 * knockdown if airborne, and a sound plays. Once enough enemies have died since it started, its
 * length is set to 2. When it ends, an optional event runs and unlocks are set.
 */
using UnityEngine;

public class Player_NoEvadeModifier : Player_Modifier {

	int numberEnemiesKilled;
	public int numberEnemiesToKill = 10;

	[SerializeField]
	private IEventProxy endEvent;
	public Sequences.IEvent EndEvent {
		get {
			return endEvent == null ? null : endEvent.Result;
		}
		set {
			if (endEvent == null) {
				endEvent = new IEventProxy ();
			}
			endEvent.Result = value;
		}
	}

	public override void DoInit (Player_CharacterController player) {
		// Records the level's kill count at start, so only kills made afterwards count.
		numberEnemiesKilled = Combat_Director.numberEnemiesKilledInLevel;
	}

	public override void DoUpdate (Player_CharacterController player) {
		if(player.currentState.stateType == CharacterState.StateType.EVADE){
			if(player.currentState.CheckGround()){
				player.SetHitStun();
			}else{
				player.SetKnockDown();
			}
			MainAudioController.PlaySound(Audio.SoundType.CantLevelUp,player.transform.position);
		}

		// The comparison is strict. With a start count of 5 and 10 to kill, the 16th kill triggers
		// it.
		if(Combat_Director.numberEnemiesKilledInLevel > numberEnemiesKilled + numberEnemiesToKill){
			modifierLength = 2f;
		}

	}

	public override void DoEnd (Player_CharacterController player) {
		if (EndEvent != null) {
			EndEvent.Run();
		}
		// Unlocks
		SlashQuestController.SetUnlocks(2,true,false);
	}


}
