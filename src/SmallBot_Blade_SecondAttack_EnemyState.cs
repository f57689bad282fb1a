/*
 * The second blade swing of the chain. It uses the same steering and movement timing as the first
 * swing, but turns at 250 deg/s and is reached only through SetNextState chaining. It can chain
 * again through its own secondAttack field, or fall back to walking.
 */
using UnityEngine;

public class SmallBot_Blade_SecondAttack_EnemyState : EnemyState {
	
	
	public float speed = 7;
	
	public GameObject trail;
	private GameObject currentTrail;
	
	public EnemyState secondAttack;
	
	private float rotationSpeed = 250f;
	private float timeToCheck = .5f;
	private float timeSinceCheck = 0f;
	
	
	public override void InitializeBehaviour() {
		enemy = this.transform.parent.GetComponent<Enemy_CharacterController>();
		
	}
	
	public override void SetBehaviour() {
		DeActivateBlockers();
		upDir = enemy.gravityVector; 
		// Needs at least one object tagged "Player" in the scene.
		target = GameObject.FindGameObjectsWithTag("Player")[0].transform;
		
		moveDir = transform.forward;
	}
	
	public override void UpdateBehaviour() {
		if(activeState) {
			
			Vector3 nextTargetDir = target.position - transform.position;
			nextTargetDir -= Vector3.Project(nextTargetDir,currentNormal);
			// At 250 deg/s and deltaTime 0.02, moveDir turns about 5 degrees per frame, so it
			// tracks the player much more tightly than the first swing.
			moveDir = Vector3.RotateTowards(moveDir,nextTargetDir,rotationSpeed/360*Mathf.PI*2*enemy.speedFactor*Time.deltaTime,0);
			float m = (.3f-Vector3.Angle(moveDir,nextTargetDir)/360)*2;
			if(m < 0) m = 0;
			// Movement is limited to the window between 50% and 80% of duration; the bot is
			// stopped before and after it.
			if(currentTimeInOperation > duration/2 && currentTimeInOperation < duration*.8f) {
				enemy.RigidBody.velocity = moveDir*speed;
				
			}
			else {
				enemy.RigidBody.velocity = Vector3.zero;
			}
			
			// Spawned once per currentTrail, as a copy of the template under the same parent, with
			// the template's pose.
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
		// -1 ranks below the 0 that declining states return, so this swing is entered through a
		// previous state's SetNextState.
		return -1;
	}
	
	public override void EndBehaviour() {
		ActivateBlockers();
		if(currentTrail)
			currentTrail.GetComponent<WeaponTrail>().emit = false;
	}
	
	public override void SetNextState() {
		// If no further state is assigned, the chain ends by returning to walk.
		if(secondAttack)
			enemy.SetState(secondAttack);
		else enemy.SetWalk();
		
	}
	
	
	
}
