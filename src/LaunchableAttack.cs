/*
 * Base for launched projectiles. It lazily caches the Rigidbody, plays the loop sound on launch,
 * and on destruction decrements the launcher's in-flight count.
 */
using UnityEngine;

public class LaunchableAttack : MonoBehaviour
{
    private Rigidbody rigidBody;
    public AudioSource loopSource;
    public LaunchableWeaponController launcher;

    protected Rigidbody RigidBody
    {
        get
        {
            if (rigidBody == null)
            {
                // Re-queried while null, so a Rigidbody added at launch is found the first time it
                // is used.
                rigidBody = GetComponent<Rigidbody>();
            }
            return rigidBody;
        }
    }

    public virtual void DoLaunch(int launchType, LaunchableWeaponController launcher, Enemy_CharacterController target, float amount = 1)
    {
        if (loopSource)
        {
            loopSource.Play();
        }
    }

    private void OnDestroy()
    {
        if (launcher)
        {
            launcher.LaunchedDestroyed();
        }
    }
}
