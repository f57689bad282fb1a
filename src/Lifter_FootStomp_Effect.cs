/*
 * Whenever any collider enters this trigger, restarts the attached particle system and shakes the
 * camera at this position.
 */
using UnityEngine;

public class Lifter_FootStomp_Effect : MonoBehaviour {

    private void OnTriggerEnter(Collider coll)
    {
        GetComponent<ParticleSystem>().Simulate(0.005f);
        GetComponent<ParticleSystem>().Play();
        Level_Controller.ShakeCam(0.35f, transform.position, 0.05f);
    }
}
