/*
 * Holds the animation and the fifteen bone transforms of a rigged model; EnemyHolder attaches
 * grafted part pieces to these bones and plays the idle clip on the animation.
 */
using UnityEngine;

public class EnemyHolderModel : MonoBehaviour
{
	public Animation model_Animation;

	public Transform model_part_head;

	public Transform model_part_leftArm;

	public Transform model_part_leftFoot;

	public Transform model_part_leftForeArm;

	public Transform model_part_leftForeLeg;

	public Transform model_part_leftHand;

	public Transform model_part_leftLeg;

	public Transform model_part_lowerBody;

	public Transform model_part_rightArm;

	public Transform model_part_rightFoot;

	public Transform model_part_rightForeArm;

	public Transform model_part_rightForeLeg;

	public Transform model_part_rightHand;

	public Transform model_part_rightLeg;

	public Transform model_part_upperBody;
}
