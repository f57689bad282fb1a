/*
 * A blade lunge that steers toward the player across the current ground plane, moves only in a
 * middle window of its duration, and starts a weapon trail partway through. ValueState offers it
 * only when the bot is on camera and an attack reaches the player. When it ends, SetNextState
 * hands control to a chained attack state, or back to walking if none is assigned.
 */
using UnityEngine;

public class SmallBot_Blade_FirstAttack_EnemyState : EnemyState {
	
	
	public float speed = 7;
	
	public GameObject trail;
	private GameObject currentTrail;

	public EnemyState secondAttack;
	
	
	private float rotationSpeed = 50;
	
	
	public override void InitializeBehaviour() {
		enemy = this.transform.parent.GetComponent<Enemy_CharacterController>();
		
	}
	
	public override void SetBehaviour() {
		DeActivateBlockers();
		upDir = enemy.gravityVector; 
		// Takes the first object tagged "Player", so at least one such object must exist or the
		// index throws.
		target = GameObject.FindGameObjectsWithTag("Player")[0].transform;
		
		
		// The lunge starts along the bot's facing; UpdateBehaviour then turns it toward the
		// player.
		moveDir = transform.forward;
		
	}
	
	public override void UpdateBehaviour() {
		if(activeState) {
			
			Vector3 nextTargetDir = target.position - transform.position;
			// Removes the part along currentNormal, so the steering stays flat on the surface the
			// bot stands on.
			nextTargetDir -= Vector3.Project(nextTargetDir,currentNormal);
			// Converts rotationSpeed from degrees to radians per second. At 50 deg/s, speedFactor
			// 1 and deltaTime 0.02, that is about 1 degree per frame. A magnitude delta of 0 keeps
			// moveDir at unit length.
			moveDir = Vector3.RotateTowards(moveDir,nextTargetDir,rotationSpeed/360*Mathf.PI*2*enemy.speedFactor*Time.deltaTime,0);
			float m = (.3f-Vector3.Angle(moveDir,nextTargetDir)/360)*2;
			if(m < 0) m = 0;
			// With duration 1, the bot moves at speed from 0.5 s to 0.8 s and is held still
			// outside that window.
			if(currentTimeInOperation > duration/2 && currentTimeInOperation < duration*.8f) {
				enemy.RigidBody.velocity = moveDir*speed;
				
			}
			else {
				enemy.RigidBody.velocity = Vector3.zero;
			}
			
			// A trail spawns once, after a third of the duration; a non-null currentTrail stops
			// repeats.
			if(currentTimeInOperation > duration/3 && !currentTrail) {
				currentTrail = (GameObject) Instantiate(trail);
				currentTrail.transform.parent = trail.transform.parent;
				currentTrail.transform.position = trail.transform.position;
				currentTrail.transform.rotation = trail.transform.rotation;
				currentTrail.GetComponent<WeaponTrail>().StartTrail();
			}
		}
		
		
	}
	
	public override float ValueState() {
		
		if(enemy && enemy.isInCamera()) {
			bool beginAttack = false;
			// Any attack whose reach check succeeds counts.
			foreach(EnemyAttack a in attacks) {
				beginAttack |= a.CheckPlayerAtCollision();
			}
			if(beginAttack && !activeState) {
				// With standardValuation 10, this returns a value between 5 and 10.
				return Random.Range(standardValuation/2,standardValuation);
			}
			return 0;
		}
		return 0;
	}
	
	public override void EndBehaviour() {
		ActivateBlockers();
		
		if(currentTrail)
			currentTrail.GetComponent<WeaponTrail>().emit = false;
	}
	
	public override void SetNextState() {
		
		// This is how the second attack gets control, since its own ValueState returns -1.
		if(secondAttack)
			enemy.SetState(secondAttack);
		else enemy.SetWalk();
		
	}
		
}
