/*
 * Runs an enemy attack state that moves along time curves, can steer toward a target during set
 * fractions of its duration, can slide along walls and can stop at ledges. SetBehaviour prepares
 * the state: it picks a weighted animation, moves weapon transforms under their new parents,
 * clears the trail slots and calls the SetAdvancedState hook. Each update, UpdateBehaviour works
 * out the tracking windows, refreshes the target, then sets the rigidbody velocity in
 * UpdateMovement and spawns or stops trail copies in UpdateTrails. EndBehaviour undoes the
 * animation swap and the reparenting, and it relies on setTransforms, which SetTransforms fills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Enemy_AdvancedState : EnemyState {

	[SerializeField] bool onlyTracksPlayer;
	public bool tracksOnStart = true;
	
	/// <summary>
	/// Each entry is a (start, end) pair given as fractions of |duration|. For example, with
	/// duration 2 and (0.1, 0.4), tracking is on between 0.2 s and 0.8 s of each cycle.
	/// </summary>
	public Vector2[] autotrackThresholds;
	public float targettingRotationSpeed;
	protected bool isTracking;

	public AnimationCurve movementCurveHorizontal;
	public float movementSpeedHorizontal;
	public AnimationCurve movementCurveVertical;
	public float movementSpeedVertical;
	public bool fallsIfNoGround;
	/// <summary>
	/// Seconds without ground that UpdateMovement allows before it calls enemy.SetFall, when
	/// fallsIfNoGround is set.
	/// </summary>
	protected float noGroundTime = 0.1f;
	protected float noGroundTimer;

	public bool checkAgainstFalls;
	public float maxFallLength = 5f;

	public bool followWalls;
	public float wallDistance = 1.5f;
	public float wallHeightToCheck = 0.15f;

	public WeaponTrail[] trails;
	protected WeaponTrail[] currentTrails;
	/// <summary>
	/// Per-trail (start, end) fractions of duration, indexed the same way as trails.
	/// </summary>
	public Vector2[] trailActivationPoints;
	public ParticleSystem[] AttackTrailParticles;

	public Animation weaponAnimator;
	public AnimationClip[] weaponAnimations;
	public transformPair[] weaponTransforms;
	/// <summary>
	/// Maps each moved Transform to its former parent. Hashtable.Add throws if the same original is
	/// listed twice, or if SetTransforms runs again before ResetTransforms.
	/// </summary>
	private Hashtable setTransforms = new Hashtable();
	public float startShake;
	public EnemyState nextState;
	/// <summary>
	/// Weights run parallel to animations and are only used when there is more than one.
	/// </summary>
	public float[] animationWeigths;
	/// <summary>
	/// Index of the clip swapped into slot 0, which EndBehaviour swaps back.
	/// </summary>
	private int storedAnim;


	protected Vector3 targetDir;

	/// <summary>
	/// The particle systems are started with emission off, so UpdateTrails only has to switch
	/// emission on and off.
	/// </summary>
	public override void AwakeBehaviour()
	{
		foreach (ParticleSystem p in AttackTrailParticles){
			p.Play();
			p.enableEmission = false;
		}	
	}

	public override void SetBehaviour()
	{
		if (tracksOnStart){
			isTracking = true;
			SetTarget();
			moveDir = Vector3.RotateTowards (moveDir, targetDir, targettingRotationSpeed*Time.deltaTime*enemy.speedFactor, 1f);
		}else{
			isTracking = false;
		}

		moveDir = enemy.transform.forward;
		targetDir = moveDir;
		SetTarget();
		SetTransforms();
		// One slot per trail. A slot stays null until its copy is spawned, so each trail spawns at
		// most once per activation.
		currentTrails = new WeaponTrail[trails.Length];
		SetAnimation();
		SetAdvancedState();
		if (startShake > 0){
			Level_Controller.ShakeCam(startShake, transform.position + transform.up*0.5f);
		}
	}

	public virtual void SetAdvancedState(){
	}

	/// <summary>
	/// Picks a clip by weight using a running total. With weights 1 and 3 the total is 4; a draw of
	/// 2.5 skips index 0 (running total 1) and takes index 1 (running total 4), which is swapped
	/// into slot 0. The done flag blocks any later swap. Weapon clip 0 then restarts, and its
	/// crossfade gets longer as speedFactor gets smaller.
	/// </summary>
	protected virtual void SetAnimation(){

		if (animationWeigths.Length > 1){
			float totalWeigths = 0;
			bool done = false;
			foreach (float i in animationWeigths){
				float a = (float) i;
				totalWeigths += a;
			}
			
			
			float actualWeigths = Random.value*totalWeigths;
			totalWeigths = 0;
			for (int i = 0;i<animationWeigths.Length;i++){
				totalWeigths += animationWeigths[i];
				if (totalWeigths > actualWeigths && !done){
					done = true;
					storedAnim = i;
					AnimationClip firstClip = animations[0];
					animations[0] = animations[i];
					animations[i] = firstClip;
				}
			}
		}


		if (weaponAnimator && weaponAnimations.Length > 0 && weaponAnimator.IsPlaying(weaponAnimations[0].name)){
			weaponAnimator.Stop(weaponAnimations[0].name);
		}
		if (weaponAnimator != null && weaponAnimations.Length > 0){
			weaponAnimator[weaponAnimations[0].name].speed = animationsSpeeds[0]*enemy.speedFactor;
			weaponAnimator.CrossFade(weaponAnimations[0].name, crossFadeSpeed*(1f/enemy.speedFactor));
		}
	}

	/// <summary>
	/// The target is cleared first, and targetDir changes only when a target is present afterwards.
	/// Otherwise the last direction is kept.
	/// </summary>
	protected virtual void SetTarget()
	{
		target = null;
		if (isTracking){
			enemy.EvaluatePathfinding(Time.deltaTime);
			if (!onlyTracksPlayer){
				enemy.SelectTarget();
			}else{
				target = Level_Controller.targetPos;
			}

			if (target){
				targetDir = target.position - transform.position;
			}
		}
	}

	public void SetTransforms(){

		foreach (transformPair t_pair in weaponTransforms){
			setTransforms.Add(t_pair.original, t_pair.original.parent);
			t_pair.original.parent = t_pair.weapon;
			t_pair.original.localPosition = Vector3.zero;
			t_pair.original.localRotation = Quaternion.identity;
		}
	}

	public override void UpdateBehaviour()
	{
		if (activeState){
			isTracking = false;
			// isTracking is reset on every frame, and any one matching window turns it back on.
			// The modulo lets the windows repeat for each cycle of |duration|.
			foreach (Vector2 threshold in autotrackThresholds){
				float min = threshold.x;
				float max = threshold.y;
				
				min *= Mathf.Abs(duration);
				max *= Mathf.Abs(duration);
				
				if (currentTimeInOperation%Mathf.Abs(duration) < max && currentTimeInOperation%Mathf.Abs(duration) > min){
					isTracking = true;
				}
			}

			if (isTracking){
				SetTarget();
			}

			UpdateMovement();
			UpdateTrails();
		}
	}

	public override void UpdateDraw()
	{
		for(int i=0;i<animations.Length;i++){
			enemy.model_animation[animations[i].name].speed = animationsSpeeds[i]*enemy.speedFactor;
		}

		UpdateHealthFeedback();
		
		UpdateAnimation();

		// Each weapon clip with a matching index gets the same speed as model clip i.
		for(int i=0;i<animations.Length;i++){
			enemy.model_animation[animations[i].name].speed = animationsSpeeds[i]*enemy.speedFactor;
			if (weaponAnimator && weaponAnimations.Length > i){
				weaponAnimator[weaponAnimations[i].name].speed = animationsSpeeds[i]*enemy.speedFactor;
			}
		}
	}

	public virtual void UpdateMovement()
	{

		// The timer goes back to zero as soon as thin ground is found or fallsIfNoGround is off.
		if (!CheckGroundThin() && fallsIfNoGround){
			noGroundTimer += Time.deltaTime;
			if (noGroundTimer > noGroundTime){
				enemy.SetFall();
			}
		}else{
			noGroundTimer = 0;
		}

		if (isTracking){
			// RotateTowards turns moveDir by at most targettingRotationSpeed·deltaTime·speedFactor
			// radians toward targetDir.
			moveDir = Vector3.RotateTowards (moveDir, targetDir, targettingRotationSpeed*Time.deltaTime*enemy.speedFactor, 1f);			
		}

		// Removing the part along currentNormal keeps movement in the ground plane, and the
		// normalize restores unit length.
		moveDir -= Vector3.Project(moveDir, currentNormal);
		moveDir.Normalize();


		RaycastHit hit = new RaycastHit();
		Ray ray = new Ray();
		ray.origin = enemy.transform.position + enemy.transform.up*wallHeightToCheck;
		Vector3 calcDir = moveDir;
		// Probes forward, then right, then left, out to wallDistance from a point
		// wallHeightToCheck above the enemy. A hit whose normal is more than maxSlope degrees from
		// gravityVector makes calcDir slide along it. Side hits count only when their normal
		// opposes moveDir.
		if (followWalls){

			ray.direction = moveDir;

			if (Physics.Raycast(ray, out hit, wallDistance, groundLayerMask)){
				if (Vector3.Angle(hit.normal, enemy.gravityVector) > maxSlope){
					calcDir -= Vector3.Project(calcDir, hit.normal);
					calcDir -= Vector3.Project(calcDir, currentNormal);
					calcDir.Normalize();
				}
			}else {
				ray.direction = enemy.transform.right;			

				if (Physics.Raycast(ray, out hit, wallDistance, groundLayerMask)){
					if (Vector3.Angle(hit.normal, enemy.gravityVector) > maxSlope && Vector3.Dot(hit.normal, moveDir) < 0){
						calcDir -= Vector3.Project(calcDir, hit.normal);
						calcDir -= Vector3.Project(calcDir, currentNormal);
						calcDir.Normalize();
					}
				}else {
					ray.direction = -enemy.transform.right;
					if (Physics.Raycast(ray, out hit, wallDistance, groundLayerMask)){
						if (Vector3.Angle(hit.normal, enemy.gravityVector) > maxSlope && Vector3.Dot(hit.normal, moveDir) < 0){
							calcDir -= Vector3.Project(calcDir, hit.normal);
							calcDir -= Vector3.Project(calcDir, currentNormal);
							calcDir.Normalize();
						}
					}
				}
			}
		}
	
		bool isGrounded = true;
		// A blocked ray one unit along calcDir counts as grounded. Otherwise a ray of length 0.25
		// + maxFallLength is cast along -gravityVector from one unit ahead. If it misses, or hits
		// a surface steeper than maxSlope, the enemy counts as not grounded.
		if (checkAgainstFalls){
			ray.direction = calcDir;
			ray.origin = enemy.transform.position + enemy.transform.up*0.25f;
			
			isGrounded = Physics.Raycast(ray, out hit, 1f, groundLayerMask);
			if (!isGrounded){
				ray.direction = -enemy.gravityVector;
				ray.origin = enemy.transform.position + calcDir + enemy.transform.up*0.25f;
				isGrounded = Physics.Raycast(ray, out hit, 0.25f+ maxFallLength, groundLayerMask);
				if (isGrounded && Vector3.Angle(hit.normal, enemy.gravityVector) > maxSlope){
					isGrounded = false;
				}
			}else{
				isGrounded = true;
			}
		}

		// Kinematic bodies keep their velocity; the others start from zero each frame.
		if (!enemy.RigidBody.isKinematic){
			enemy.RigidBody.velocity = Vector3.zero;
		}

		// Both curves are sampled at the normalized time currentTimeInOperation/|duration|. For
		// example, 0.5 s into a duration of 2 samples the curve at 0.25.
		Vector3 verticalMovement = currentNormal
			*movementCurveVertical.Evaluate(currentTimeInOperation/Mathf.Abs (duration))*movementSpeedVertical*enemy.speedFactor;

		Vector3 horizontalMovement = calcDir
			*movementCurveHorizontal.Evaluate(currentTimeInOperation/Mathf.Abs (duration))*movementSpeedHorizontal*enemy.speedFactor;

		if (isGrounded){
			if (!enemy.RigidBody.isKinematic){
				enemy.RigidBody.velocity = horizontalMovement + verticalMovement;
			}
		}else{
			if (!enemy.RigidBody.isKinematic){
				enemy.RigidBody.velocity = Vector3.zero;
			}
		}
	}

	void UpdateTrails()
	{
		for(int i=0;i<trails.Length;i++){
			// Inside the window, a copy of the template trail is spawned with the template's
			// parent, position and rotation, and its particle system is restarted with emission
			// on.
			if (currentTrails[i] == null && currentTimeInOperation%Mathf.Abs(duration) > duration*trailActivationPoints[i].x
			    && currentTimeInOperation%Mathf.Abs(duration) < duration*trailActivationPoints[i].y){
				currentTrails[i] = Instantiate(trails[i].gameObject).GetComponent<WeaponTrail>();
				currentTrails[i].transform.parent = trails[i].transform.parent;
				currentTrails[i].transform.position = trails[i].transform.position;
				currentTrails[i].transform.rotation = trails[i].transform.rotation;
				currentTrails[i].StartTrail();
				if (AttackTrailParticles!= null && AttackTrailParticles.Length > i && AttackTrailParticles[i] != null){
					AttackTrailParticles[i].Stop();
					AttackTrailParticles[i].Play();
					AttackTrailParticles[i].enableEmission = true;
				}
			}else if (currentTrails[i] != null && currentTimeInOperation%Mathf.Abs(duration) > duration*trailActivationPoints[i].y){
				currentTrails[i].emit = false;
				if (AttackTrailParticles!= null && AttackTrailParticles.Length > i && AttackTrailParticles[i] != null){
					AttackTrailParticles[i].enableEmission = false;
				}
			}
		}

	}

	public override void EndBehaviour(){
		for(int i=0;i<trails.Length;i++){
			if (currentTrails[i] != null){
				currentTrails[i].emit = false;
				if (AttackTrailParticles!= null && AttackTrailParticles.Length > i && AttackTrailParticles[i] != null){
					AttackTrailParticles[i].enableEmission = false;
				}
			}
		}
		// Restores the clip order so the next SetAnimation draws from the original arrangement.
		if (storedAnim != 0){
			AnimationClip firstClip = animations[0];
			animations[0] = animations[storedAnim];
			animations[storedAnim] = firstClip;
			storedAnim = 0;
		}

		EndAdvanceState();
		ResetTransforms();
	}

	public void ResetTransforms(){
		foreach (transformPair t_pair in weaponTransforms){
			t_pair.original.parent = (Transform) setTransforms[t_pair.original];
			setTransforms.Remove(t_pair.original);
			t_pair.original.localPosition = Vector3.zero;
			t_pair.original.localRotation = Quaternion.identity;

		}
	}

	public virtual void EndAdvanceState(){
		
	}

	/// <summary>
	/// An explicit nextState wins. Otherwise the enemy walks if fallsIfNoGround is set or ground is
	/// found, and falls if not.
	/// </summary>
	public override void SetNextState(){
		if (nextState != null){
			enemy.SetState(nextState);
		}else if (fallsIfNoGround || CheckGround()){
			enemy.SetWalk();
		}else{
			enemy.SetFall();
		}
	}
	public void SetParticles()
	{
		foreach (ParticleSystem p in particles){
			if (autoPlaceParticles)
			{
				p.transform.position = enemy.transform.position;
				// LookRotation uses upDir as forward and moveDir as the up hint.
				p.transform.rotation = Quaternion.LookRotation(upDir, moveDir);
				p.transform.parent = transform;
			}
			p.Clear ();
			// Clear, a tiny restarting Simulate and then Play restart each system from an empty
			// state.
			p.Simulate (0.0005f, true);
			p.Play ();			
		}
	}

	/// <summary>
	/// Marked serializable so the pairs can be edited in the inspector; original is moved under
	/// weapon while the state runs.
	/// </summary>
	[System.Serializable]
	public class transformPair
	{
		public Transform original;
		public Transform weapon;
	}
}
