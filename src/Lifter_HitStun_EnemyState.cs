/*
 * Hit-stun state with no behaviour of its own that keeps the lifter's three limbs planted by
 * inverse kinematics each animation tick, then hands over to walking. Its IK follows the same
 * steps as Lifter_AdvancedAttack without the curve-driven lift. All heights are scaled by the Y
 * scale captured when the state is set, not by the current scale. SetBehaviour must run before
 * UpdateAnimation, since it fetches the EnemyPart the IK writes to.
 */
using UnityEngine;

public class Lifter_HitStun_EnemyState : EnemyState
{
    /// <summary>
    /// Holds the enemy's Y scale at entry, so scale changes during the stun do not alter the IK
    /// heights.
    /// </summary>
    private float initialScale = 0;

    private EnemyPart part;

    public float maxIKheight = 3f;
    /// <summary>
    /// This default differs from the attack state: the cast starts 3 units above the reference end
    /// instead of 0.35.
    /// </summary>
    public float maxIKheightUp = 3f;
    public float legIKheight = 3f;
    /// <summary>
    /// Fraction of the remaining gap closed per second, which is about 17% per frame at 60 fps.
    /// </summary>
    private float IKinterpolationSpeed = 10f;

    public override void AwakeBehaviour()
    {

    }

    public override void SetBehaviour()
    {
        initialScale = enemy.transform.localScale.y;
        // The part is fetched here and nowhere else in this class, so calling UpdateAnimation
        // before SetBehaviour leaves it null.
        part = GetComponent<EnemyPart>();
        base.SetBehaviour();
    }

    public override void UpdateBehaviour()
    {
    }

    public override void UpdateAnimation()
    {
        if (activeState)
        {
            // While the state is active, limbs are solved right, then left, then back on each
            // animation tick.
            RigthLegInverseKinematic();
            LeftLegInverseKinematic();
            BackLegInverseKinematic();


        }
    }

    public void RigthLegInverseKinematic()
    {
        RaycastHit hit;
        // With default heights and initialScale 1, the cast starts 3 units above the reference
        // hand and reaches 9 units down. A hit puts the target 3 units above the ground point; a
        // miss puts it 3 units below the reference hand.
        Vector3 rice = enemy.position_rightHand.position + enemy.transform.up * maxIKheightUp * initialScale;

        //search for ground in a distance underneath the rig bones

        if (Physics.SphereCast(rice, 0.25f, -enemy.transform.up, out hit, ((maxIKheight + maxIKheightUp) * initialScale) + (legIKheight * initialScale), enemy.groundLayerMask))
        {
            //if ground is found, put the point IK above it 
            rice = hit.point + enemy.transform.up * legIKheight * initialScale;
        }
        else
        {
            //if ground not found, put the IK under the rig bones 
            rice = enemy.position_rightHand.position - enemy.transform.up * maxIKheight * initialScale;
        }

        //interpolation
        rice = Vector3.Lerp(part.part_rightHand.position, rice, IKinterpolationSpeed * Time.deltaTime);

        //IK part calc
        float d = Vector3.Distance(rice, enemy.position_rightForeArm.position);
        // These are the same law-of-cosines sides as in the attack state: c from arm to forearm, d
        // from forearm to target, a from arm to target, all read from the reference pose.
        float c = Vector3.Distance(enemy.position_rightArm.position, enemy.position_rightForeArm.position);
        float a = Vector3.Distance(enemy.position_rightArm.position, rice);

        // This is the angle at the forearm joint; for example c = 2, d = 2, a = 2 gives (4 + 4 −
        // 4) / 8 = 0.5, which is 60°.
        float angleABC = Mathf.Acos((c * c + d * d - a * a) / (2 * c * d)) * Mathf.Rad2Deg;

        //rotations

        Vector3 elbowForearmRelation = part.part_rightHand.position - part.part_rightForeArm.position;
        // Turns the driven forearm-to-hand vector by that angle about the negative forearm forward
        // axis, then sets its length to c.
        Quaternion rotationFunc = Quaternion.AngleAxis(angleABC, -part.part_rightForeArm.forward);
        elbowForearmRelation = rotationFunc * elbowForearmRelation;
        elbowForearmRelation = (elbowForearmRelation.normalized * c);

        // The arm keeps its forward axis; only its up is rebuilt from the arm-to-hand direction.
        part.part_rightArm.rotation = Quaternion.LookRotation(part.part_rightArm.forward, Vector3.Cross(part.part_rightHand.position - part.part_rightArm.position, -part.part_rightArm.forward));
        // Places the arm joint one segment length c from the forearm joint, offset 0.1 scaled
        // units along its own up axis.
        part.part_rightArm.position = part.part_rightForeArm.position + elbowForearmRelation - part.part_rightArm.up * 0.1f * initialScale;

        part.part_rightForeArm.rotation = Quaternion.LookRotation(part.part_rightForeArm.forward, Vector3.Cross(elbowForearmRelation, -part.part_rightForeArm.forward));


        // The hand is written last, because the bone steps above read its previous driven
        // position.
        part.part_rightHand.position = rice;
    }


    public void LeftLegInverseKinematic()
    {
        RaycastHit hit;
        Vector3 rice = enemy.position_leftHand.position + enemy.transform.up * maxIKheightUp * initialScale;

        //search for ground in a distance underneath the rig bones

        if (Physics.SphereCast(rice, 0.25f, -enemy.transform.up, out hit, ((maxIKheightUp + maxIKheight) * initialScale) + (legIKheight * initialScale), enemy.groundLayerMask))
        {
            //if ground is found, put the point IK above it 
            rice = hit.point + enemy.transform.up * legIKheight * initialScale;
        }
        else
        {
            //if ground not found, put the IK under the rig bones 
            rice = enemy.position_leftHand.position - enemy.transform.up * maxIKheight * initialScale;
        }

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



        // The left side uses +forward in the cross products where the right side uses −forward,
        // which mirrors the bend.
        part.part_leftArm.rotation = Quaternion.LookRotation(part.part_leftArm.forward, Vector3.Cross(part.part_leftHand.position - part.part_leftArm.position, part.part_leftArm.forward));
        part.part_leftArm.position = part.part_leftForeArm.position + elbowForearmRelation - part.part_leftArm.up * 0.1f * initialScale;

        part.part_leftForeArm.rotation = Quaternion.LookRotation(part.part_leftForeArm.forward, Vector3.Cross(elbowForearmRelation, part.part_leftForeArm.forward));


        part.part_leftHand.position = rice;
    }

    public void BackLegInverseKinematic()
    {
        RaycastHit hit;
        Vector3 rice = enemy.position_leftFoot.position + enemy.transform.up * maxIKheightUp * initialScale;


        //search for ground in a distance underneath the rig bones

        if (Physics.SphereCast(rice, 0.25f, -enemy.transform.up, out hit, ((maxIKheightUp + maxIKheight) * initialScale) + (legIKheight * initialScale), enemy.groundLayerMask))
        {
            //if ground is found, put the point IK above it 
            rice = hit.point + enemy.transform.up * legIKheight * initialScale;
        }
        else
        {
            //if ground not found, put the IK under the rig bones 
            rice = enemy.position_leftFoot.position - enemy.transform.up * maxIKheight * initialScale;
        }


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

        // The back chain is leftLeg → leftForeLeg → leftFoot; the upper bone's up is the reversed
        // leg-to-foot vector crossed with the lower leg's right axis.
        part.part_leftLeg.rotation = Quaternion.LookRotation(part.part_leftLeg.forward, Vector3.Cross(-(part.part_leftFoot.position - part.part_leftLeg.position), part.part_leftForeLeg.right));
        part.part_leftLeg.position = part.part_leftForeLeg.position + elbowForearmRelation - part.part_leftLeg.up * 0.1f * initialScale;

        // The lower leg looks along the negated rotated vector instead of keeping its forward
        // axis.
        part.part_leftForeLeg.rotation = Quaternion.LookRotation(-elbowForearmRelation, Vector3.Cross(elbowForearmRelation, -part.part_leftForeLeg.right));


        part.part_leftFoot.position = rice;
    }


    public override float ValueState()
    {
        return -1f;
    }

    public override void SetNextState()
    {
        // When the stun ends, the enemy returns to walking.
        enemy.SetWalk();
    }
}
