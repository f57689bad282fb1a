/*
 * Moves an enemy by alternating idle, turn-in-place and step-forward phases, while IK keeps two
 * front limbs and one back leg on the ground. UpdateBehaviour picks the phase: after idling longer
 * than timebetweenmoves it turns when the target lies more than rotationAngle off moveDir, and
 * otherwise steps if the target is far, in line of sight and ground is found under both front
 * limbs. Each phase runs on currentTimeInOperation against walkTime or rotationTime and then
 * returns to idle. UpdateAnimation crossfades the phase's clip and runs all three IK solvers.
 * SetBehaviour has to run first, because it caches the scale, the part holding the limb bones and
 * the clip speeds.
 */
using UnityEngine;

public class Lifter_Walk_EnemyState : EnemyState {

	public float walkSpeed = 5;
	public AnimationCurve forwardCurve;
	/// <summary>
	/// The time it takes for a character to walk in seconds
	/// </summary>
	public float walkTime=1;
	public float minimumMoveDistance=4;
	/// <summary>
	/// Serves twice: as the angle in degrees beyond which the enemy turns instead of walking, and
	/// as the total yaw one turn applies when its curve reaches 1.
	/// </summary>
	public float rotationAngle=30;
	public float rotationTime = 1;
	public AnimationCurve rotationCurveLeft;
	public AnimationCurve rotationCurveRight;
	/// <summary>
	/// Set to 1 or -1 when a turn starts; it picks the left or right curves and clips, and its
	/// negation is the sign of the yaw applied.
	/// </summary>
	private float rotationDir=1;
	public float timebetweenmoves=0.5f;
	/// <summary>
	/// The full ik height.
	/// </summary>
	public float maxIKheight=3;
	/// <summary>
	/// How far above each limb's reference point, times initialScale, the downward ground probe
	/// starts.
	/// </summary>
	public float maxIKheightUp=0.35f;
	/// <summary>
	/// Height above the ground hit at which a limb end is placed; it also lengthens the probe.
	/// </summary>
	public float legIKheight=3;
	public AnimationCurve IKCurveForwardRightWalking;
	public AnimationCurve IKCurveForwardRightRotatingL;
	public AnimationCurve IKCurveForwardRightRotatingR;
	public AnimationCurve IKCurveForwardLeftWalking;
	public AnimationCurve IKCurveForwardLeftRotatingL;
	public AnimationCurve IKCurveForwardLeftRotatingR;
	public AnimationCurve IKCurveBackWalking;
	public AnimationCurve IKCurveBackRotatingL;
	public AnimationCurve IKCurveBackRotatingR;
	/// <summary>
	/// Per-second rate of the lerp from a limb end's current position to its goal; at 10 and 60
	/// frames per second about a sixth of the gap closes each frame.
	/// </summary>
	float IKinterpolationSpeed=10;
	/// <summary>
	/// Exactly one of these three flags is true while the state runs; SetBehaviour starts in idle.
	/// </summary>
	private bool rotating;
	private bool walking;
	private bool iddle;
	/// <summary>
	/// Normalized progress of the current phase; a value above 1 ends it.
	/// </summary>
	private float previousTime;
	private EnemyPart part;
	/// <summary>
	/// The enemy's y scale when the state is set; every IK height is multiplied by it so probes and
	/// offsets grow with the model.
	/// </summary>
	private float initialScale;
	/// <summary>
	/// Yaw already applied during the current turn, so each update rotates only by the difference.
	/// </summary>
	private float previousAngle;

	public override void AwakeBehaviour()
	{

	}
	
	public override void SetBehaviour()
	{
		initialScale=enemy.transform.localScale.y;
		rotating=false;
		iddle=true;
		walking=false;

		upDir=enemy.gravityVector;
		target=Level_Controller.targetPos;
		moveDir=transform.forward;
		enemy.canMove=true;

		part= GetComponent<EnemyPart>();
		
		// Index 0 is the idle clip, 1 the walk clip, 2 the clip for positive rotationDir and 3 the
		// one for negative; each speed is also multiplied by speedFactor.
		animationsSpeeds[0]=1;
		enemy.model_animation[animations[0].name].speed=animationsSpeeds[0]*enemy.speedFactor;
		
		// This speed makes animationLoops playthroughs last walkTime: a 2-second clip with one
		// loop and walkTime 1 plays at speed 2.
		animationsSpeeds[1]=animationLoops*animations[1].length/walkTime;
		enemy.model_animation[animations[1].name].speed=animationsSpeeds[1]*enemy.speedFactor;

		animationsSpeeds[2]=animationLoops*animations[2].length/rotationTime;
		enemy.model_animation[animations[2].name].speed=animationsSpeeds[2]*enemy.speedFactor;
		
		animationsSpeeds[3]=animationLoops*animations[3].length/rotationTime;
		enemy.model_animation[animations[3].name].speed=animationsSpeeds[3]*enemy.speedFactor;
	}
	
	public override void UpdateBehaviour()
	{
		if(activeState)
		{
			upDir=transform.up;
			upDir.Normalize();
			if(iddle)
			{
				// Right after entering idle the state cannot be interrupted; it waits
				// timebetweenmoves before deciding anything.
				if(!canInterrupt)
				{
					if(currentTimeInOperation>timebetweenmoves)
					{
						canInterrupt=true;
					}
				}else
				{
					if(target==null)
					{
						target=Level_Controller.targetPos;
					}
					Vector3 vectorToTarget=target.position-transform.position;
					// Removing the component along the enemy's up measures the angle in the plane
					// the enemy turns in.
					vectorToTarget-=Vector3.Project(vectorToTarget,enemy.transform.up);
					float angle=Vector3.Angle(vectorToTarget,moveDir);
					if(angle>rotationAngle)
					{
						iddle=false;
						rotating=true;
						currentTimeInOperation=0;
						previousAngle=0;
						// The sign of this triple product tells on which side of moveDir the
						// target lies; rotationDir stores it and later fixes the yaw sign, curve
						// and clip.
						if(Vector3.Dot(Vector3.Cross(vectorToTarget,moveDir),enemy.transform.up)>0)
						{
							rotationDir=1;
						}else
						{
							rotationDir=-1;
						}
					}else
					{
						// The probes start above each front limb and one unit ahead along moveDir,
						// so a step needs ground where the limbs would land.
						Vector3 inFrontPos=enemy.position_rightHand.position+enemy.transform.up*maxIKheightUp*initialScale+moveDir;
						Vector3 inFrontPosOther=enemy.position_leftHand.position+enemy.transform.up*maxIKheightUp*initialScale+moveDir;
						RaycastHit hit;
						// If any check fails the enemy stays idle and checks again next update;
						// with defaults and scale 1 each probe reaches 0.35 + 3 + 3 = 6.35 units.
						if(vectorToTarget.magnitude>minimumMoveDistance&&IsUnobstructed()&&Physics.SphereCast(inFrontPos,0.25f,-enemy.transform.up,out hit,(maxIKheightUp+maxIKheight)*initialScale+legIKheight*initialScale,enemy.groundLayerMask)&&Physics.SphereCast(inFrontPosOther,0.25f,-enemy.transform.up,out hit,(maxIKheightUp+maxIKheight)*initialScale+legIKheight*initialScale,enemy.groundLayerMask))
						{
							iddle=false;
							walking=true;
							currentTimeInOperation=0;
						}
					}
				}
			}else if (rotating)
			{
				canInterrupt=false;

				AnimationCurve curve=rotationCurveRight;
				if(rotationDir>0)
				{
					curve=rotationCurveLeft;
				}
				// The curve gives cumulative yaw: with rotationAngle 30 and curve values 0.4 then
				// 0.7, angle is 12 then 21, so the second update rotates 9 degrees.
				float angle=curve.Evaluate(currentTimeInOperation/rotationTime)*rotationAngle;
				enemy.transform.Rotate(new Vector3(0,-rotationDir*(angle-previousAngle),0));
				// moveDir follows the new heading, so the next idle check measures the target
				// angle from it.
				moveDir=enemy.transform.forward;
				previousAngle=angle;

				previousTime=currentTimeInOperation/rotationTime;
				if(previousTime>1)
				{
					iddle=true;
					rotating=false;
					currentTimeInOperation=0;
				}
			}else if (walking)
			{
				canInterrupt=false;
				// The velocity along up is kept so gravity and falls carry on, while the rest is
				// replaced by a push along moveDir shaped by forwardCurve.
				enemy.RigidBody.velocity=Vector3.Project(enemy.RigidBody.velocity,enemy.transform.up)+ moveDir*forwardCurve.Evaluate(currentTimeInOperation/walkTime)*walkSpeed*enemy.speedFactor;
				previousTime=currentTimeInOperation/walkTime;
				if(previousTime>1)
				{
					iddle=true;
					walking=false;
					currentTimeInOperation=0;
				}
			}
		}
	}

	private bool IsUnobstructed()
	{
		// Tests from 1.5 units above the enemy to 0.25 units above the target against this state's
		// groundLayerMask; any hit counts as blocked.
		if(Physics.Linecast(transform.position+transform.up*1.5f,Level_Controller.targetPos.position+Level_Controller.targetPos.up*0.25f,groundLayerMask))
		{
			return false;
		}
		return true;
	}

	public override void UpdateAnimation()
	{
		if(activeState)
		{


			// IK runs every frame in every phase; clips only change when the wanted one is not
			// playing, and the crossfade time grows as speedFactor shrinks.
			RigthLegInverseKinematic();
			LeftLegInverseKinematic();
			BackLegInverseKinematic();
			
			if(iddle)
			{
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[0].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[0].name,crossFadeSpeed*(1/enemy.speedFactor));
				}
			}else if (rotating)
			{
				if(rotationDir>0)
				{
					if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[2].name))
					{
						enemy.model.GetComponent<Animation>().CrossFade(animations[2].name,crossFadeSpeed*(1/enemy.speedFactor));
					}
				}else
				{
					if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[3].name))
					{
						enemy.model.GetComponent<Animation>().CrossFade(animations[3].name,crossFadeSpeed*(1/enemy.speedFactor));
					}
				}
			}else if (walking)
			{
				if(!enemy.model.GetComponent<Animation>().IsPlaying(animations[1].name))
				{
					enemy.model.GetComponent<Animation>().CrossFade(animations[1].name,crossFadeSpeed*(1/enemy.speedFactor));
				}
			}
			
		}
	}

	#region IK
	
	/// <summary>
	/// Places the right front limb: a probe straight down finds the ground, and the goal is
	/// legIKheight above the hit point. Without ground the goal hangs maxIKheight below the
	/// reference and Lifter_Positioner is told to lower. During a walk or turn, a point on the
	/// curve between reference and goal replaces the goal when it is higher in world y, which lifts
	/// the limb mid-step.
	/// </summary>
	public void RigthLegInverseKinematic()
	{
		Vector3 endPos=enemy.position_rightHand.position+enemy.transform.up*maxIKheightUp*initialScale;
		RaycastHit hit;
		if(Physics.SphereCast(endPos,0.25f,-enemy.transform.up,out hit,(maxIKheightUp+maxIKheight)*initialScale+legIKheight*initialScale,enemy.groundLayerMask))
		{
			endPos=hit.point+enemy.transform.up*legIKheight*initialScale;
		}else
		{
			endPos=enemy.position_rightHand.position-enemy.transform.up*maxIKheight*initialScale;
			enemy.GetComponent<Lifter_Positioner>().SetLower();
		}
		
		if(walking)
		{
			Vector3 interpolationForward=Vector3.Lerp(enemy.position_rightHand.position,endPos,IKCurveForwardRightWalking.Evaluate(currentTimeInOperation/walkTime));
			
			if(interpolationForward.y>endPos.y)
			{
				endPos=interpolationForward;
			}
		}else if(!iddle)
		{
			AnimationCurve curve=IKCurveForwardRightRotatingR;
			if(rotationDir>0)
			{
				curve=IKCurveForwardRightRotatingL;
			}
			Vector3 interpolationRotation=Vector3.Lerp(enemy.position_rightHand.position,endPos,curve.Evaluate(currentTimeInOperation/rotationTime));
			if(interpolationRotation.y>endPos.y)
			{
				endPos=interpolationRotation;
			}
		}
		
		endPos=Vector3.Lerp(part.part_rightHand.position,endPos,IKinterpolationSpeed*Time.deltaTime);
		float a=Vector3.Distance(endPos,enemy.position_rightForeArm.position);
		float b=Vector3.Distance(enemy.position_rightArm.position,enemy.position_rightForeArm.position);
		float c=Vector3.Distance(enemy.position_rightArm.position,endPos);
		// Law of cosines for the angle at the forearm joint, opposite side c: with a = b = 1 and c
		// = 1.414 the cosine is 0 and C is 90 degrees.
		float C=Mathf.Acos((b*b+a*a-c*c)/(2*b*a));
		
		Vector3 dirToTarget=(part.part_rightHand.position-part.part_rightForeArm.position);
		Quaternion rotQ=Quaternion.AngleAxis(C*Mathf.Rad2Deg,-part.part_rightForeArm.forward);
		// Rotating the forearm-to-hand direction by C and scaling it to length b gives where the
		// upper segment's joint goes, relative to the forearm.
		dirToTarget=rotQ*dirToTarget;
		dirToTarget=dirToTarget.normalized*b;
		part.part_rightArm.rotation=Quaternion.LookRotation(part.part_rightArm.forward,Vector3.Cross(part.part_rightHand.position-part.part_rightArm.position,-part.part_rightArm.forward)); 
		part.part_rightArm.position=part.part_rightForeArm.position+dirToTarget-part.part_rightArm.up*0.1f*initialScale;
		part.part_rightForeArm.rotation=Quaternion.LookRotation(part.part_rightForeArm.forward,Vector3.Cross(dirToTarget,-part.part_rightForeArm.forward)); 
		// The limb end is moved last, to the smoothed goal.
		part.part_rightHand.position=endPos;
	}
	
	public void LeftLegInverseKinematic()
	{
		Vector3 endPos=enemy.position_leftHand.position+enemy.transform.up*maxIKheightUp*initialScale;
		RaycastHit hit;
		if(Physics.SphereCast(endPos,0.25f,-enemy.transform.up,out hit,(maxIKheightUp+maxIKheight)*initialScale+legIKheight*initialScale,enemy.groundLayerMask))
		{
			endPos=hit.point+enemy.transform.up*legIKheight*initialScale;
		}else
		{
			endPos=enemy.position_leftHand.position-enemy.transform.up*maxIKheight*initialScale;
			enemy.GetComponent<Lifter_Positioner>().SetLower();
		}
		
		if(walking)
		{
			Vector3 interpolationForward=Vector3.Lerp(enemy.position_leftHand.position,endPos,IKCurveForwardLeftWalking.Evaluate(currentTimeInOperation/walkTime));
			if(interpolationForward.y>endPos.y)
			{
				endPos=interpolationForward;
			}
		}else if(!iddle)
		{
			AnimationCurve curve=IKCurveForwardLeftRotatingR;
			if(rotationDir>0)
			{
				curve=IKCurveForwardLeftRotatingL;
			}
			Vector3 interpolationRotation=Vector3.Lerp(enemy.position_leftHand.position,endPos,curve.Evaluate(currentTimeInOperation/rotationTime));
			if(interpolationRotation.y>endPos.y)
			{
				endPos=interpolationRotation;
			}
		}

		endPos=Vector3.Lerp(part.part_leftHand.position,endPos,IKinterpolationSpeed*Time.deltaTime);
		float a=Vector3.Distance(endPos,enemy.position_leftForeArm.position);
		float b=Vector3.Distance(enemy.position_leftArm.position,enemy.position_leftForeArm.position);
		float c=Vector3.Distance(enemy.position_leftArm.position,endPos);
		float C=Mathf.Acos((b*b+a*a-c*c)/(2*b*a));
		
		Vector3 dirToTarget=(part.part_leftHand.position-part.part_leftForeArm.position);
		Quaternion rotQ=Quaternion.AngleAxis(C*Mathf.Rad2Deg,-part.part_leftForeArm.forward);
		dirToTarget=rotQ*dirToTarget;
		dirToTarget=dirToTarget.normalized*b;
		// Mirrors the right limb, so these cross products use forward instead of its negation.
		part.part_leftArm.rotation=Quaternion.LookRotation(part.part_leftArm.forward,Vector3.Cross(part.part_leftHand.position-part.part_leftArm.position, part.part_leftArm.forward)); 
		part.part_leftArm.position=part.part_leftForeArm.position+dirToTarget-part.part_leftArm.up*0.1f*initialScale;
		part.part_leftForeArm.rotation=Quaternion.LookRotation(part.part_leftForeArm.forward,Vector3.Cross(dirToTarget,part.part_leftForeArm.forward)); 
		part.part_leftHand.position=endPos;
	}
	
	/// <summary>
	/// Same probe, lift and law-of-cosines steps as the front limbs, for the back leg; the lower
	/// segment is aimed along the negated joint direction, about its own right axis.
	/// </summary>
	public void BackLegInverseKinematic()
	{
		Vector3 endPos=enemy.position_leftFoot.position+enemy.transform.up*maxIKheightUp*initialScale;
		RaycastHit hit;
		if(Physics.SphereCast(endPos,0.25f,-enemy.transform.up,out hit,(maxIKheightUp+maxIKheight)*initialScale+legIKheight*initialScale,enemy.groundLayerMask))
		{
			endPos=hit.point+enemy.transform.up*legIKheight*initialScale;
		}else
		{
			endPos=enemy.position_leftFoot.position-enemy.transform.up*maxIKheight*initialScale;
			enemy.GetComponent<Lifter_Positioner>().SetLower();
		}
		
		if(walking)
		{
			Vector3 interpolationForward=Vector3.Lerp(enemy.position_leftFoot.position,endPos,IKCurveBackWalking.Evaluate(currentTimeInOperation/walkTime));
			if(interpolationForward.y>endPos.y)
			{
				endPos=interpolationForward;
			}
		}else if(!iddle)
		{
			AnimationCurve curve=IKCurveBackRotatingR;
			if(rotationDir>0)
			{
				curve=IKCurveBackRotatingL;
			}
			Vector3 interpolationRotation=Vector3.Lerp(enemy.position_leftFoot.position,endPos,curve.Evaluate(currentTimeInOperation/rotationTime));
			if(interpolationRotation.y>endPos.y)
			{
				endPos=interpolationRotation;
			}
		}
		
		
		endPos=Vector3.Lerp(part.part_leftFoot.position,endPos,IKinterpolationSpeed*Time.deltaTime);
		float a=Vector3.Distance(endPos,enemy.position_leftForeLeg.position);
		float b=Vector3.Distance(enemy.position_leftLeg.position,enemy.position_leftForeLeg.position);
		float c=Vector3.Distance(enemy.position_leftLeg.position,endPos);
		float C=Mathf.Acos((b*b+a*a-c*c)/(2*b*a));
		
		Vector3 dirToTarget=(part.part_leftFoot.position-part.part_leftForeLeg.position);
		Quaternion rotQ=Quaternion.AngleAxis(C*Mathf.Rad2Deg,-part.part_leftForeLeg.forward);
		dirToTarget=rotQ*dirToTarget;
		dirToTarget=dirToTarget.normalized*b;
		part.part_leftLeg.rotation=Quaternion.LookRotation(part.part_leftLeg.forward,Vector3.Cross(-(part.part_leftFoot.position - part.part_leftLeg.position),part.part_leftForeLeg.right)); 
		part.part_leftLeg.position=part.part_leftForeLeg.position+dirToTarget-part.part_leftLeg.up*0.1f*initialScale;
		part.part_leftForeLeg.rotation=Quaternion.LookRotation(-(dirToTarget),Vector3.Cross((dirToTarget),-part.part_leftForeLeg.right)); 
		part.part_leftFoot.position=endPos;
	}
	
	#endregion
	
	public override float ValueState()
	{
		return 1;
	}
	
	public override bool CheckGround()
	{
		return true;
	}
}
