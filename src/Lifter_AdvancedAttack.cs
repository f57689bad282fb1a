/*
 * Drives an attack state for an enemy whose right, left and back limbs are placed by inverse
 * kinematics on every animation tick while the state is active. The state scores itself by whether
 * any of its attacks touches the player. Each IK method reads a reference pose from the enemy's
 * position_* transforms and looks for ground beneath it with a sphere cast. It can lift the
 * attacking limb along IKCurve, eases toward the chosen point, and then writes rotations and
 * positions onto the EnemyPart's part_* transforms. Both entry methods fetch that EnemyPart lazily
 * from the same GameObject, so either can run first.
 */
using UnityEngine;

public class Lifter_AdvancedAttack : Enemy_AdvancedAttack
{
    /// <summary>
    /// Evaluated with currentTimeInOperation / duration to blend from the reference end bone toward
    /// the ground target; the result is only used for the limb whose is*Attack flag is set.
    /// </summary>
    public AnimationCurve IKCurve;
    public bool doIK = true;
    /// <summary>
    /// These heights are local values that are multiplied by enemy.transform.localScale.y at use,
    /// so the IK keeps its proportions when the enemy is scaled.
    /// </summary>
    public float maxIKheight = 3f;
    public float maxIKheightUp = 0.35f;
    public float legIKheight = 3f;
    /// <summary>
    /// Fraction of the remaining gap closed per second; at 60 fps the end bone moves 10/60, about
    /// 17%, of the way toward its target each frame.
    /// </summary>
    private float IKinterpolationSpeed = 10f;

    protected EnemyPart part;

    /// <summary>
    /// These flags pick which limb may take the raised, curve-driven path; the other limbs stay on
    /// their ground target.
    /// </summary>
    public bool isRightAttack = false;
    public bool isLeftAttack = false;
    public bool isBackAttack = false;
    /// <summary>
    /// Scores only while the enemy is on camera. It returns a random value between half and all of
    /// standardValuation when any attack reports the player at its collision, otherwise 0; a
    /// standardValuation of 4 gives a value from 2 to 4.
    /// </summary>
    public override float ValueState()
    {
        //  check if player is near its joints 


        if (!part)
        {
            this.part = GetComponent<EnemyPart>();
        }

        if (enemy && enemy.isInCamera())
        {
            //get if enemy is near player 

            bool nearPlayer = false;

            foreach (var att in attacks)
            {
                // The |= operator does not short-circuit, so every attack's check runs even after
                // one has already found the player.
                nearPlayer |= att.CheckPlayerAtCollision();
            }

            if (nearPlayer)
            {
                return Random.Range(standardValuation / 2, standardValuation);
            }

            return 0;
        }
        return 0;
    }

    public override void UpdateAnimation()
    {
        if (activeState)
        {
            if (!part)
            {
                this.part = GetComponent<EnemyPart>();
            }


            // The base animation runs first and the IK afterwards, so the IK overrides the limb
            // bones the base pass placed; limbs are solved right, then left, then back.
            base.UpdateAnimation();
            if(doIK)
            {
                RigthLegInverseKinematic();
                LeftLegInverseKinematic();
                BackLegInverseKinematic();
            }


        }
    }

    public void RigthLegInverseKinematic()
    {
        RaycastHit hit;
        // The cast starts maxIKheightUp above the reference hand, so ground slightly above it is
        // still found, and reaches maxIKheightUp + maxIKheight + legIKheight down: with defaults,
        // 0.35 + 3 + 3 = 6.35 units at scale 1.
        Vector3 rice = enemy.position_rightHand.position + enemy.transform.up * maxIKheightUp * enemy.transform.localScale.y;

        //search for ground in a distance underneath the rig bones

        if (Physics.SphereCast(rice, 0.25f, -enemy.transform.up, out hit, ((maxIKheightUp + maxIKheight) * enemy.transform.localScale.y) + (legIKheight * enemy.transform.localScale.y), enemy.groundLayerMask))
        {
            //if ground is found, put the point IK above it 
            rice = hit.point + enemy.transform.up * legIKheight * enemy.transform.localScale.y;
        }
        else
        {
            //if ground not found, put the IK under the rig bones 
            rice = enemy.position_rightHand.position - enemy.transform.up * maxIKheight * enemy.transform.localScale.y;
        }


        //foot animation
        Vector3 toeKick = Vector3.Lerp(enemy.position_rightHand.position, rice, IKCurve.Evaluate(currentTimeInOperation / duration));

        // The curve point replaces the target only for the attacking limb and only when it is
        // higher in world y, so the curve can lift the limb but never push it below the target.
        if (isRightAttack && toeKick.y > rice.y)
            rice = toeKick;


        //interpolation
        rice = Vector3.Lerp(part.part_rightHand.position, rice, IKinterpolationSpeed * Time.deltaTime);

        //IK part calc
        float d = Vector3.Distance(rice, enemy.position_rightForeArm.position);
        // Sides for the law of cosines, read from the reference pose: c runs from the arm joint to
        // the forearm joint, d from the forearm joint to the target, and a from the arm joint to
        // the target.
        float c = Vector3.Distance(enemy.position_rightArm.position, enemy.position_rightForeArm.position);
        float a = Vector3.Distance(enemy.position_rightArm.position, rice);

        // This is the angle at the forearm joint between c and d; for example c = 1, d = 1, a = √2
        // gives (1 + 1 − 2) / 2 = 0, which is 90°.
        float angleABC = Mathf.Acos((c * c + d * d - a * a) / (2 * c * d)) * Mathf.Rad2Deg;

        //rotations

        Vector3 elbowForearmRelation = part.part_rightHand.position - part.part_rightForeArm.position;
        // The driven forearm-to-hand vector is turned by that angle about the forearm's negative
        // forward axis and then rescaled to length c, so the arm joint lands one upper-segment
        // length from the forearm joint.
        Quaternion rotationFunc = Quaternion.AngleAxis(angleABC, -part.part_rightForeArm.forward);
        elbowForearmRelation = rotationFunc * elbowForearmRelation;
        elbowForearmRelation = (elbowForearmRelation.normalized * c);

        // The arm keeps its forward axis; only its up is rebuilt from the arm-to-hand direction.
        part.part_rightArm.rotation = Quaternion.LookRotation(part.part_rightArm.forward, Vector3.Cross(part.part_rightHand.position - part.part_rightArm.position, -part.part_rightArm.forward));
        // The arm joint is placed from the rotated vector and then pulled 0.1 scaled units back
        // along its own up axis.
        part.part_rightArm.position = part.part_rightForeArm.position + elbowForearmRelation - part.part_rightArm.up * 0.1f * enemy.transform.localScale.y;

        part.part_rightForeArm.rotation = Quaternion.LookRotation(part.part_rightForeArm.forward, Vector3.Cross(elbowForearmRelation, -part.part_rightForeArm.forward));


        // The hand is written last, because the bone steps above read the hand's previous driven
        // position.
        part.part_rightHand.position = rice;
    }


    public void LeftLegInverseKinematic()
    {
        RaycastHit hit;
        Vector3 rice = enemy.position_leftHand.position + enemy.transform.up * maxIKheightUp * enemy.transform.localScale.y;

        //search for ground in a distance underneath the rig bones

        if (Physics.SphereCast(rice, 0.25f, -enemy.transform.up, out hit, ((maxIKheightUp + maxIKheight) * enemy.transform.localScale.y) + (legIKheight * enemy.transform.localScale.y), enemy.groundLayerMask))
        {
            //if ground is found, put the point IK above it 
            rice = hit.point + enemy.transform.up * legIKheight * enemy.transform.localScale.y;
        }
        else
        {
            //if ground not found, put the IK under the rig bones 
            rice = enemy.position_leftHand.position - enemy.transform.up * maxIKheight * enemy.transform.localScale.y;
        }


        //foot animation
        Vector3 toeKick = Vector3.Lerp(enemy.position_leftHand.position, rice, IKCurve.Evaluate(currentTimeInOperation / duration));

        if (isLeftAttack && toeKick.y > rice.y)
            rice = toeKick;


        //interpolation
        rice = Vector3.Lerp(part.part_leftHand.position, rice, IKinterpolationSpeed * Time.deltaTime);

        //IK part calc
        float d = Vector3.Distance(rice, enemy.position_leftForeArm.position);
        float c = Vector3.Distance(enemy.position_leftArm.position, enemy.position_leftForeArm.position);
        float a = Vector3.Distance(enemy.position_leftArm.position, rice);

        float angleABC = Mathf.Acos((c * c + d * d - a * a) / (2 * c * d)) * Mathf.Rad2Deg;

        //rotations

        Vector3 elbowForearmRelation = part.part_leftHand.position - part.part_leftForeArm.position;
        Quaternion rotationFunc = Quaternion.AngleAxis(angleABC, -part.part_leftForeArm.forward);
        elbowForearmRelation = rotationFunc * elbowForearmRelation;
        elbowForearmRelation = (elbowForearmRelation.normalized * c);



        // This matches the right limb except that the cross products use +forward where the right
        // limb uses −forward, which mirrors the bend.
        part.part_leftArm.rotation = Quaternion.LookRotation(part.part_leftArm.forward, Vector3.Cross(part.part_leftHand.position - part.part_leftArm.position, part.part_leftArm.forward));
        part.part_leftArm.position = part.part_leftForeArm.position + elbowForearmRelation - part.part_leftArm.up * 0.1f * enemy.transform.localScale.y;

        part.part_leftForeArm.rotation = Quaternion.LookRotation(part.part_leftForeArm.forward, Vector3.Cross(elbowForearmRelation, part.part_leftForeArm.forward));


        part.part_leftHand.position = rice;
    }

    public void BackLegInverseKinematic()
    {
        RaycastHit hit;
        Vector3 rice = enemy.position_leftFoot.position + enemy.transform.up * maxIKheightUp * enemy.transform.localScale.y;


        //search for ground in a distance underneath the rig bones

        if (Physics.SphereCast(rice, 0.25f, -enemy.transform.up, out hit, ((maxIKheightUp + maxIKheight) * enemy.transform.localScale.y) + (legIKheight * enemy.transform.localScale.y), enemy.groundLayerMask))
        {
            //if ground is found, put the point IK above it 
            rice = hit.point + enemy.transform.up * legIKheight * enemy.transform.localScale.y;
        }
        else
        {
            //if ground not found, put the IK under the rig bones 
            rice = enemy.position_leftFoot.position - enemy.transform.up * maxIKheight * enemy.transform.localScale.y;
        }

        //foot animation
        Vector3 toeKick = Vector3.Lerp(enemy.position_leftFoot.position, rice, IKCurve.Evaluate(currentTimeInOperation / duration));

        if (isBackAttack && toeKick.y > rice.y)
            rice = toeKick;


        //interpolation
        rice = Vector3.Lerp(part.part_leftFoot.position, rice, IKinterpolationSpeed * Time.deltaTime);

        //IK part calc
        float d = Vector3.Distance(rice, enemy.position_leftForeLeg.position);
        float c = Vector3.Distance(enemy.position_leftLeg.position, enemy.position_leftForeLeg.position);
        float a = Vector3.Distance(enemy.position_leftLeg.position, rice);

        float angleABC = Mathf.Acos((c * c + d * d - a * a) / (2 * c * d)) * Mathf.Rad2Deg;

        //rotations

        Vector3 elbowForearmRelation = part.part_leftFoot.position - part.part_leftForeLeg.position;
        Quaternion rotationFunc = Quaternion.AngleAxis(angleABC, -part.part_leftForeLeg.forward);
        elbowForearmRelation = rotationFunc * elbowForearmRelation;
        elbowForearmRelation = (elbowForearmRelation.normalized * c);

        // The back limb uses the leftLeg → leftForeLeg → leftFoot chain. Its upper bone's up comes
        // from the reversed leg-to-foot vector crossed with the lower leg's right axis.
        part.part_leftLeg.rotation = Quaternion.LookRotation(part.part_leftLeg.forward, Vector3.Cross(-(part.part_leftFoot.position - part.part_leftLeg.position), part.part_leftForeLeg.right));
        part.part_leftLeg.position = part.part_leftForeLeg.position + elbowForearmRelation - part.part_leftLeg.up * 0.1f * enemy.transform.localScale.y;

        // Unlike the arms, the lower leg looks along the negated rotated vector instead of keeping
        // its forward axis.
        part.part_leftForeLeg.rotation = Quaternion.LookRotation(-elbowForearmRelation, Vector3.Cross(elbowForearmRelation, -part.part_leftForeLeg.right));


        part.part_leftFoot.position = rice;
    }
}
