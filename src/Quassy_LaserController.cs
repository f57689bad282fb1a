/*
 * Moves and aims one Quassy_Option along curves sampled at a time within a pattern. The initial
 * local position is a base offset in one of two frames. One uses the Setup transform's axes. The
 * other, used when relativeToHeart is set, is centered on the player target and oriented from the
 * reference toward it. UpdateLaserPosition refreshes the cached axes that UpdateLaserRotation
 * reads, so it should run first. Every update skips an option that is missing, dead or reviving.
 */
using UnityEngine;

public class Quassy_LaserController : MonoBehaviour
{
    private Vector3 localPos;

    public bool relativeToHeart;
    private Transform reference;
    
    private Vector3 referenceForward;
    private Vector3 referenceUp;
    private Vector3 referenceRight;

    private Quassy_Option option;
    public AnimationCurve forwardCurve;
    public float forwardCurveMagnitude;
    public AnimationCurve upCurve;
    public float upCurveMagnitude;
    public AnimationCurve rightCurve;
    public float rightCurveMagnitude;

    public AnimationCurve rotationXCurve;
    public AnimationCurve rotationYCurve;
    public AnimationCurve rotationZCurve;

    public Vector2 laserThreshold;

    public float translationInterpolationSpeed = 5;
    public float rotationInterpolationSpeed = 5;

    // Use this for initialization
    void Start()
    {
        localPos = transform.localPosition;

        gameObject.SetActive(false);
    }

    public void Setup(Transform refe)
    {
        reference = refe;
    }

    private void UpdateReferences()
    {
        if (relativeToHeart)
        {
            referenceForward = Level_Controller.targetPos.position - reference.position;
            // Forward points from the reference toward the player target, with its component along
            // reference.up removed so it stays level with the reference.
            referenceForward = (referenceForward - Vector3.Project(referenceForward, reference.up)).normalized;
            referenceUp = reference.up;

            // In Unity's left-handed frame Cross(up, forward) points right, e.g. up (0,1,0) and
            // forward (0,0,1) give (1,0,0).
            referenceRight = Vector3.Cross(referenceUp, referenceForward);

        } else
        {
            referenceForward = reference.forward;
            referenceUp = reference.up;
            referenceRight = reference.right;
        }
    }

    public void SetOption(Quassy_Option o)
    {
        option = o;

        if (o == null) gameObject.SetActive(false);
        else gameObject.SetActive(true);
    }

    public void UpdateLaserPosition(float timeInPattern)
    {
        if (option != null && option.isLive && !option.Reviving)
        {
            UpdateReferences();

            Vector3 d = reference.position;

            if (relativeToHeart) d = Level_Controller.targetPos.position;

            // The base offset maps z to forward, y to up and x to right, and each curve adds its
            // sampled value times its magnitude along that axis.
            Vector3 goalPos = d
                + (localPos.z + forwardCurve.Evaluate(timeInPattern) * forwardCurveMagnitude) * referenceForward 
                + (localPos.y + upCurve.Evaluate(timeInPattern) * upCurveMagnitude) * referenceUp
                + (localPos.x + rightCurve.Evaluate(timeInPattern) * rightCurveMagnitude) * referenceRight;

            // Lerp by speed times deltaTime closes a fraction of the gap each frame, e.g. 5 times
            // 0.02 seconds moves 10 percent of the way.
            option.transform.position = Vector3.Lerp(option.transform.position, goalPos, translationInterpolationSpeed * Time.deltaTime);
        }

    }

    public void UpdateLaserRotation(float timeInPattern)
    {
        if (option != null && option.isLive && !option.Reviving)
        {
            Vector3 upVector = referenceUp;
            Vector3 forwardVector = referenceForward;
            Vector3 rightVector = referenceRight;

            // Curve values are whole turns, so 0.25 becomes 90 degrees. The axes turn by yaw about
            // up, then roll about the new forward, then pitch about the new right.
            upVector = Quaternion.AngleAxis(rotationYCurve.Evaluate(timeInPattern) * 360, referenceUp) * upVector;
            forwardVector = Quaternion.AngleAxis(rotationYCurve.Evaluate(timeInPattern) * 360, referenceUp) * forwardVector;
            rightVector = Quaternion.AngleAxis(rotationYCurve.Evaluate(timeInPattern) * 360, referenceUp) * rightVector;

            upVector = Quaternion.AngleAxis(rotationZCurve.Evaluate(timeInPattern) * 360, forwardVector) * upVector;
            forwardVector = Quaternion.AngleAxis(rotationZCurve.Evaluate(timeInPattern) * 360, forwardVector) * forwardVector;
            rightVector = Quaternion.AngleAxis(rotationZCurve.Evaluate(timeInPattern) * 360, forwardVector) * rightVector;

            // Right is not updated after pitch because LookRotation needs only forward and up.
            upVector = Quaternion.AngleAxis(rotationXCurve.Evaluate(timeInPattern) * 360, rightVector) * upVector;
            forwardVector = Quaternion.AngleAxis(rotationXCurve.Evaluate(timeInPattern) * 360, rightVector) * forwardVector;

            option.transform.rotation = Quaternion.Slerp(option.transform.rotation, Quaternion.LookRotation(forwardVector, upVector), rotationInterpolationSpeed * Time.deltaTime);
        }
    }

    public void UpdateLaserState(float timeInPattern)
    {
        if (option != null && option.isLive && !option.Reviving)
        {
            // Open interval: with a threshold of (0.2, 0.8) the laser fires at 0.5 but is off at
            // exactly 0.2 or 0.8.
            if (timeInPattern > laserThreshold.x && timeInPattern < laserThreshold.y)
            {
                option.Activate();
            } else
            {
                option.DeActivate();
            }
        }
    }
}
