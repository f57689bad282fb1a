/*
 * Moves the elevator up and down on a looping curve tied to time since the level loaded, and
 * carries touching objects along. Each physics step it samples the curve and sets the elevator's
 * local height. It then adds the elevator's world displacement since the previous step to every
 * object in contact. Contacts follow the collision callbacks, and destroyed objects are pruned
 * after each step.
 */
using UnityEngine;
using System.Collections.Generic;

public class Silo_Elevator : MonoBehaviour
{
    public AnimationCurve movementY;
    public float movementScaleY;
    public float movementScaleTime = 1;
    public Transform elevator;

    float currentTime;
    float currentCheck;

    Vector3 originalPosition;
    Vector3 previousPosition;

    bool alreadyUpdated;

    HashSet<GameObject> objectsInContact;


    void Start()
    {
        originalPosition = elevator.localPosition;
        previousPosition = elevator.position;

        objectsInContact = new HashSet<GameObject>();

        currentCheck = movementScaleTime	;
    }

	void Update()
	{
	}
	
	void FixedUpdate()
    {
        alreadyUpdated = true;
        currentTime = Time.timeSinceLevelLoad;
        // currentCheck is the end of the current cycle. It advances by only one period per step,
        // so a time jump of several periods is caught up over several steps.
        if (currentTime > currentCheck)
        {
            currentCheck += movementScaleTime;
        }

        // This is the phase within the cycle. For example, with a period of 2, currentCheck 4 and
        // a time of 3.5, timer is 1 - 0.5/2 = 0.75.
        float timer = 1-((currentCheck - currentTime) / movementScaleTime);

        Vector3 localPos = elevator.localPosition;

		
		
        localPos.y = originalPosition.y + movementY.Evaluate(timer) * movementScaleY;
		
        elevator.localPosition = localPos;

        Vector3 movementDelta = elevator.position - previousPosition;
        foreach (GameObject g in objectsInContact)
        {
            if (g)
            {
                // The riders' transforms are shifted directly rather than through physics, so they
                // follow the elevator's exact displacement.
                g.transform.position = g.transform.position + movementDelta;
            }
        }
        objectsInContact.RemoveWhere(g => !g);

        previousPosition = elevator.position;
    }
    void OnCollisionEnter(Collision collisionInfo)
    {
        objectsInContact.Add(collisionInfo.gameObject);
    }
    void OnCollisionStay(Collision collisionInfo)
    {
        if (!objectsInContact.Contains(collisionInfo.gameObject)) {
            objectsInContact.Add(collisionInfo.gameObject);
        }
    }
    void OnCollisionExit(Collision collisionInfo)
    {
        objectsInContact.Remove(collisionInfo.gameObject);
    }


}
