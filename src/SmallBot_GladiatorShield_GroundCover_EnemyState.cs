/*
 * A grounded shield cover. While the player is in a flagged state and within distanceDifferential,
 * it raises the blockers and stops all movement. It also speeds the cover clip up so that it
 * completes in timeToCover. When it ends, the blockers go down and the bot walks again.
 */
using UnityEngine;

public class SmallBot_GladiatorShield_GroundCover_EnemyState : EnemyState {
	
	[EnumFlags]
	[SerializeField]
	public CharacterState.StateType statesToBlock;
	public float distanceDifferential = 5;
	public float timeToCover = .25f;
	public Player_CharacterController player;
	
	private float rotationSpeed = 500;
	
	public override void InitializeBehaviour() {
		// Caches the level's player reference; ValueState refreshes it each time it is called.
		player = Level_Controller.player;
		enemy = this.transform.parent.GetComponent<Enemy_CharacterController>();
		
	}
	
	public override void SetBehaviour() {
		// The blockers stay up for the whole cover, until EndBehaviour.
		ActivateBlockers();
		upDir = enemy.gravityVector;
		target = player.transform;
		
		
		// The initial facing points at the player, with the component along upDir removed.
		moveDir = target.transform.position - transform.position; 
		moveDir -= Vector3.Project(moveDir,upDir); 
		moveDir.Normalize();
		
	}
	
	public override void UpdateBehaviour() {
		if(activeState) {
			
			// The bot is pinned in place on each update while active.
			enemy.RigidBody.velocity = Vector3.zero;
			Vector3 nextTargetDir = target.position - transform.position;
			nextTargetDir -= Vector3.Project(nextTargetDir,upDir);
			
			
			float m = (.3f-Vector3.Angle(moveDir,nextTargetDir)/360)*2;
			if(m < 0) m = 0;
			
		}
		
		
	}
	
	public override float ValueState() {
		player = Level_Controller.player;
		
		Vector3 dir = player.transform.position - transform.position;
		// Either a player state not in statesToBlock or a 3D distance of at least
		// distanceDifferential gives -1.
		if(FlagsHelper.IsSet(statesToBlock,player.currentState.stateType) && dir.magnitude < distanceDifferential) {
			
			return standardValuation;
		}
		else return -1;
	}
	
	public override void UpdateAnimation() {
		if(activeState) {
			
			// With a 1 s clip and timeToCover 0.25, the playback speed becomes 4 before
			// speedFactor is applied.
			animationsSpeeds[0] = animations[0].length/timeToCover;
			enemy.model_animation[animations[0].name].speed = animationsSpeeds[0]*enemy.speedFactor;
		}
	}
	
	public override void EndBehaviour() {
		
		
		// Releases the blockers raised in SetBehaviour.
		DeActivateBlockers();
		
		
	}
	
	public override void SetNextState() {
		// This always returns to walking, with no chaining.
		enemy.SetWalk();
	}
	
}
