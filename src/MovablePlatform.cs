/*
 * Drives a kinematic Rigidbody along a looping path made of three animation curves, one for each
 * axis of the parent's orientation as captured in OnEnable. OnEnable records the start position
 * and axes and makes sure a Rigidbody exists. FixedUpdate advances a clock, folds it into a cycle
 * of movementScaleTime seconds, samples the curves at the normalized phase and moves the body to
 * that point. When a cycle wraps it calls the ResetPlatform hook and turns interpolation off for
 * one step, and every step ends with the UpdatePlatform hook for subclasses.
 */
using UnityEngine;
using QuavoVio.Extensions;

public class MovablePlatform : MonoBehaviour
{
    public bool enableMove = true;
    public AnimationCurve movementX;
    public AnimationCurve movementY;
    public AnimationCurve movementZ;

    public AnimationCurve rotationX;
    public AnimationCurve rotationY;
    public AnimationCurve rotationZ;

    public float movementScaleX;
    public float movementScaleY;
    public float movementScaleZ;
    public float movementScaleTime = 1;

    protected float currentTime;
    protected float currentCheck;
    private Vector3 originalPosition;
    private Vector3 originalForward;
    private Vector3 originalRight;
    private Vector3 originalUp;
    private bool interpolationReset;
    protected float previousTime = 0;

    /// <summary>
    /// With a parent, the path is anchored to the parent's current position plus the offset
    /// captured in OnEnable, so the platform follows the parent. Without one it uses the fixed
    /// world start point.
    /// </summary>
    Vector3 OriginalPosition
    {
        get
        {
            if (transform.parent)
                return transform.parent.position + originalParentDelta;
            else
                return originalPosition;
        }
    }

    Vector3 originalParentDelta;
    private Rigidbody rigidBody;

    Rigidbody RigidBody {
        get {
            if (rigidBody == null)
            {
                rigidBody = GetComponent<Rigidbody>();
            }
            return rigidBody;
        }
    }
    void OnEnable()
    {
        if (transform.parent.GetComponentInAncestor<MovablePlatform>() != null)
        {
            Debug.LogError("MovablePlatform cannot be in the hierarchy of another MovablePlatform!", gameObject);
        }
        originalPosition = transform.position;
        if (transform.parent != null)
        {
            originalParentDelta = transform.position - transform.parent.position;
            originalForward = transform.parent.forward;
            originalRight = transform.parent.right;
            originalUp = transform.parent.up;
        }
        else
        {
            originalForward = Vector3.forward;
            originalRight = Vector3.right;
            originalUp = Vector3.up;
        }
        // currentCheck marks the end of the current cycle, so starting it at one period makes the
        // first cycle span 0 to movementScaleTime.
        currentCheck = movementScaleTime;
        interpolationReset = false;
        if (RigidBody != null)
            RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        else
        {
            gameObject.AddComponent<Rigidbody>();
            RigidBody.isKinematic = true;
            RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        }
    }
    private float positionInTime;
    void FixedUpdate()
    {
        if (enableMove && movementScaleTime > 0)
        {
            previousTime = currentTime;
            currentTime += Time.deltaTime;
        }
        // This is the phase within the current cycle. For example, with a period of 2 and
        // currentCheck 4, a currentTime of 3.5 gives 3.5 - (4 - 2) = 1.5.
        var platformTime = currentTime - (currentCheck - movementScaleTime);
        // When the cycle wraps, interpolation is switched off so the body snaps back to the start
        // of the curve instead of being smoothed across the jump. The else branch turns it back on
        // in the following step.
        if (platformTime > movementScaleTime)
        {
            ResetPlatform();
            RigidBody.interpolation = RigidbodyInterpolation.None;
            platformTime -= movementScaleTime;
            currentCheck += movementScaleTime;
            interpolationReset = true;
        }
        else if (interpolationReset)
        {
            RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
            interpolationReset = false;
        }
        // If the period is zero or negative, positionInTime keeps its last value and no division
        // by zero happens.
        if (movementScaleTime > 0)
            positionInTime = platformTime / movementScaleTime;
        // Each curve value is scaled per axis and laid along the parent's right, up and forward
        // vectors as they were at enable time, so each curve is a displacement in that frame.
        RigidBody.MovePosition(OriginalPosition + originalRight * movementX.Evaluate(positionInTime) * movementScaleX
            + originalUp * movementY.Evaluate(positionInTime) * movementScaleY
            + originalForward * movementZ.Evaluate(positionInTime) * movementScaleZ);
        UpdatePlatform();
    }

    public virtual void ResetPlatform()
    {
    }
    public virtual void UpdatePlatform()
    {
    }
}
