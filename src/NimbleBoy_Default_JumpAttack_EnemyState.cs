/*
 * Jump attack state. SetBehaviour aims at Level_Controller.targetPos with slight random scatter,
 * reports the attack to Combat_Director and stores the start point. UpdateBehaviour drives a
 * curve-based arc for arcDuration, then slides the body by MovePosition from the apex toward the
 * target over attackTime, starting weapon trails attackStartTime into the slide. When the slide
 * ends, or on landing, control passes to the fall state. ValueState scores whether the target is
 * within reach of the apex.
 */
using UnityEngine;

public class NimbleBoy_Default_JumpAttack_EnemyState : EnemyState {

	
	private Vector3 targetPos;
	private Vector3 originalPos;
	private Vector3 middlePos;
	
	public AnimationCurve arcAnimation;
	public float arcDuration = 1;
	public float arcMagnitude = 7;
	/// <summary>
	/// Horizontal length of the arc, and the minimum horizontal jump that a close target is pushed
	/// out to.
	/// </summary>
	private float dragMagnitude = 2;
	public AnimationCurve dragAnimation;
	public AnimationCurve attackAnimation;
	public float attackDistance = 1.25f;
	public float attackHeight = 14;
	public float attackTime = 2;
	public float attackStartTime = 1;
	
	public Enemy_Modifier knockDown_Forced_Modifier;
	
	bool attacking;
	bool inAir;

	public GameObject LTrail;
	public GameObject RTrail;
	
	GameObject currentTrail_L;
	GameObject currentTrail_R;
	
	public ParticleSystem endParticles;
	public float fallAnimDuration = 1;

	public float maxDistance = 5;
	public bool ignoreDrag;

	public override void InitializeBehaviour()
	{
		// The enemy is taken from the parent, so this state must sit directly under the
		// controller.
		enemy = transform.parent.GetComponent<Enemy_CharacterController>();
	}
    public override void AwakeBehaviour()
	{
		
	}
	
	public override void SetBehaviour ()
	{
        enemy.RigidBody.velocity = Vector3.zero;

        // Reports the length of the arc plus the slide, scaled by speedFactor.
        Combat_Director.AttackBegan((arcDuration + attackTime) * enemy.speedFactor);

        DeActivateBlockers();
		
		currentNormal = enemy.gravityVector;
		
	
		target = Level_Controller.targetPos;
		targetPos = target.position+Random.insideUnitSphere*0.25f;
		
		
		originalPos = enemy.transform.position;
		// dir is the offset to the target with its gravity component removed. Example: with
		// dragMagnitude 2, a target 1 unit away is moved out to 2 units along dir, unless
		// ignoreDrag is set.
		Vector3 dir = Level_Controller.targetPos.position - enemy.transform.position - Vector3.Project(Level_Controller.targetPos.position - enemy.transform.position, enemy.gravityVector);
		if(!ignoreDrag && dir.magnitude<dragMagnitude)
		{
			targetPos = enemy.transform.position + dir.normalized*dragMagnitude;
		}
		dir.Normalize();
		// Replaced by the actual position once the arc ends.
		middlePos = enemy.transform.position + dragMagnitude*dir+arcMagnitude*enemy.gravityVector;
		
		moveDir = dir;
		
		enemy.AddModifier(knockDown_Forced_Modifier);
		
		inAir = true;
		attacking =false;

		// ignoreDrag lasts for a single activation.
		ignoreDrag = false;
	}
	
	
	public override void UpdateBehaviour ()
	{
		if(activeState)
		{
			if(currentTimeInOperation< arcDuration)
			{
				Vector3 arcCurrentPos = originalPos + dragMagnitude*moveDir*dragAnimation.Evaluate(currentTimeInOperation/arcDuration) + arcMagnitude*enemy.gravityVector*arcAnimation.Evaluate(currentTimeInOperation/arcDuration);
				
				// Velocity is set to close the gap to the curve point within one frame, scaled by
				// speedFactor.
				enemy.RigidBody.velocity = (arcCurrentPos - enemy.transform.position)*enemy.speedFactor/Time.deltaTime;
			}else
			{
				if(inAir)
				{
					// Runs once when the arc ends. The slide starts from wherever the body really
					// is, and a target farther than maxDistance sends the enemy straight to the
					// fall state.
					inAir=false;
					middlePos = enemy.transform.position;
					Vector3 distance = targetPos-middlePos;
					if(distance.magnitude>maxDistance)
						enemy.SetFall();
				}
				
				// t runs from 0 to 1 over attackTime, and the curve scales the apex-to-target
				// distance. Example: attackTime 2 and 1 s into the slide give t 0.5.
				float t = (currentTimeInOperation-arcDuration)/attackTime;
				
				Vector3 d = targetPos-middlePos;
				
				d.Normalize();
				float dist = (targetPos-middlePos).magnitude;
				Vector3 newPos = middlePos + d*attackAnimation.Evaluate(t)*dist;
				
				enemy.RigidBody.MovePosition(newPos);
				
				// Each trail is cloned from its template and started once. EndBehaviour stops them
				// from emitting.
				if(currentTimeInOperation-arcDuration>attackStartTime){
					attacking =true;
					if(!currentTrail_L)
					{
						currentTrail_L=(GameObject)Instantiate( LTrail);
						currentTrail_L.transform.parent = LTrail.transform.parent;
						currentTrail_L.transform.position = LTrail.transform.position;
						currentTrail_L.transform.rotation = LTrail.transform.rotation;
						currentTrail_L.GetComponent<WeaponTrail>().StartTrail();
					}
					if(!currentTrail_R)
					{
						currentTrail_R=(GameObject)Instantiate( RTrail);
						currentTrail_R.transform.parent = RTrail.transform.parent;
						currentTrail_R.transform.position = RTrail.transform.position;
						currentTrail_R.transform.rotation = RTrail.transform.rotation;
						currentTrail_R.GetComponent<WeaponTrail>().StartTrail();
					}
				}
				
				
				
				// The margin past t = 1 lets the slide finish. A grounded body then plays the
				// landing particles, is hit-stunned and damages a player in contact. Grounded or
				// not, the enemy then falls.
				if(t>1.05f)
				{
					if(CheckGround())
					{
						endParticles.transform.position = enemy.transform.position;
						endParticles.transform.rotation = transform.rotation;
						
						endParticles.Simulate(0.0005f);	
						endParticles.Play();
						
						enemy.SetHitStun();
						if(attacks[0].CheckPlayerAtCollision())
						{
							attacks[0].DoDamage();
						}
						
						enemy.SetFall();
						
					}else{
						enemy.SetFall();
					}		
				}
				
				
			}
		}
	}
	
	public override void UpdateAnimation ()
	{
		if(activeState)
		{
			if(inAir)
			{
				animationsSpeeds[0] = (animationLoops * animations[0].length)/arcDuration;
				enemy.model_animation[animations[0].name].speed = animationsSpeeds[0]*enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying((animations[0].name)))
					enemy.model.GetComponent<Animation>().CrossFade((animations[0].name),crossFadeSpeed*(1.0f/enemy.speedFactor));
			}
			else if(!attacking)
			{
				animationsSpeeds[1] = (animationLoops * animations[1].length)/fallAnimDuration;
				enemy.model_animation[animations[1].name].speed = animationsSpeeds[1]*enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying((animations[1].name)))
					enemy.model.GetComponent<Animation>().CrossFade((animations[1].name),crossFadeSpeed*(1.0f/enemy.speedFactor));
					
			}else
			{
				animationsSpeeds[2] = (animationLoops * animations[2].length)/attackStartTime;
				enemy.model_animation[animations[2].name].speed = animationsSpeeds[2]*enemy.speedFactor;
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[2].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[2].name,crossFadeSpeed*(1.0f/enemy.speedFactor));
				}
			}
		}
	}
	
	
	public override void GroundCollision (Collision collision)
	{
		// Contacts during the first frame are ignored, so the ground the jump starts from does not
		// end it.
		if(currentTimeInOperation>Time.deltaTime)
		{
			Vector3 normal = GetGroundNormal(transform.position, transform.position+transform.up/2);
			foreach(ContactPoint point in collision.contacts)
			{
				// A walkable contact plays particles and passes to the fall state. A steep contact
				// knocks the enemy down.
				if(Vector3.Angle(point.normal, enemy.gravityVector)<=maxSlope)
				{
					
					upDir = normal;
					currentNormal = normal;
					
					endParticles.Simulate(0.0005f);	
					endParticles.Play();
					
					enemy.SetFall();
					
				}else{
					upDir = enemy.gravityVector;
					currentNormal = enemy.gravityVector;
					enemy.SetKnockDown();
				}
			}
		}
	}
    public override void GroundCollisionStay(Collision collision)
	{
		
	}
	
	public override float ValueState ()
	{
		if(enemy && enemy.isInCamera()){
            // Rebuilds the apex the jump would reach from the parent's position. The raised target
            // is then tested against attackHeight with the dir component removed, and against
            // attackDistance with the up component removed.
            Vector3 diff = Level_Controller.targetPos.position- transform.parent.position - Vector3.Project(Level_Controller.targetPos.position- transform.parent.position, transform.parent.up);
            Vector3 dir = diff;
            dir.Normalize();

            Vector3 pos = transform.parent.position + dragMagnitude * dir + arcMagnitude * transform.parent.up;

            Vector3 target =Level_Controller.targetPos.position+Level_Controller.targetPos.up;

            Vector3 verticalDistance = target - pos - Vector3.Project(target - pos, dir);

            Vector3 horizontalDistance = target - pos - Vector3.Project(target - pos, transform.parent.up);

            // In reach, the score is a random value between half of standardValuation and all of
            // it. Otherwise, or when off camera, the score is 0.
            if (verticalDistance.magnitude <= attackHeight && horizontalDistance.magnitude <= attackDistance)
                return Random.Range(standardValuation / 2, standardValuation);
            else
                return 0;
		}
        else
        {
            return 0;
        }
	}
	
	public override void PlayerCollision (Collision collision)
	{
		// Contact damage applies only after the arc.
		if(currentTimeInOperation>arcDuration)
		{
			if(attacks[0].CheckPlayerAtCollision())
			{
				attacks[0].DoDamage();
			}
		}
	}

    public override void EndBehaviour()
    {
        enemy.RemoveModifier(knockDown_Forced_Modifier);

        ActivateBlockers();

        if (currentTrail_L)
        {
            currentTrail_L.GetComponent<WeaponTrail>().emit = false;
        }
        if (currentTrail_R)
        {
            currentTrail_R.GetComponent<WeaponTrail>().emit = false;
        }
    }
}
