/*
 * Keeps track of the objects touching this platform. On each physics step in which the platform
 * moved down, it pulls each of them downward with an extra acceleration, so they stay pressed to
 * the surface as it descends. Contacts are added on enter and stay and removed on exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class Movable_PlatForm_Top : MonoBehaviour {
    private Vector3 previousPosition;
    HashSet<GameObject> objectsInContact;

    void Awake()
    {
        objectsInContact = new HashSet<GameObject>();
    }

    void FixedUpdate()
    {
        // This is the displacement since the last physics step, and only the sign of its y part is
        // used. Objects destroyed while still in contact are skipped by the null check.
        Vector3 velocity = (transform.position - previousPosition);
        foreach(GameObject g in objectsInContact)
        {
            if (velocity.y < 0 && g && g.GetComponent<Rigidbody>())
            {
                g.GetComponent<Rigidbody>().AddForce(-Vector3.up*10,ForceMode.Acceleration);
            }
        }
        previousPosition = transform.position;
    }
    void OnCollisionEnter(Collision collisionInfo)
    {
        if (collisionInfo.gameObject)
        {
            objectsInContact.Add(collisionInfo.gameObject);
        }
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
