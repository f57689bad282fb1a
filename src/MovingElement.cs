/*
 * Moves the object endlessly back and forth between the start and end transforms, one step per
 * physics update. Speed is the lower of two curves, keyed on distance covered and distance left in
 * the current leg, so motion eases in and out at each end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnExt;

public class MovingElement : MonoBehaviour {
    public Transform start;
    public Transform end;
    public AnimationCurve acceleration;
    public AnimationCurve deceleration;

    void Start() {
        StartCoroutine(Move());
    }

    IEnumerator Move() {
        transform.position = start.position;
        yield return new WaitForFixedUpdate();

        float advanced = 0f;
        Vector3 path = CalculatePath();
        float remaining = path.magnitude;
        Vector3 direction = path / remaining;
        while (true) {
            float speed = Mathf.Min(acceleration.Evaluate(advanced), deceleration.Evaluate(remaining));
            float distance = speed * Time.deltaTime;
            // Clamping to what remains lands exactly on the endpoint: a 0.3 step with 0.2 left
            // moves 0.2.
            bool targetReached = distance > remaining;
            if (targetReached)
                distance = remaining;

            advanced += distance;
            remaining -= distance;
            transform.position += direction * distance;

            if (targetReached) {
                // Resetting advanced restarts acceleration for the next leg.
                advanced = 0f;
                path = CalculatePath();
                remaining = path.magnitude;
                direction = path / remaining;
            }
            yield return new WaitForFixedUpdate();
        }
    }

    private Vector3 CalculatePath() {
        var transformPosition = transform.position;
        // Heads to whichever endpoint is farther, so the object turns back on arrival.
        bool isGoingForward = VectorExtensions.sqrDistance(start.position, transformPosition) <
                              VectorExtensions.sqrDistance(end.position, transformPosition);
        var destination = isGoingForward ? end.position : start.position;
        Vector3 path = destination - transformPosition;
        return path;
    }
}
