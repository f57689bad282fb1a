using UnityEngine;

/// <summary>
/// Splash emitters around the worm boss. The boss's states set activeParticles while the worm
/// breaks the ground; every emitter then emits, and stops emitting when it is cleared (the
/// particles already out play to their end).
/// </summary>
public class WormSplashParticles : MonoBehaviour
{
    public static bool activeParticles;

    ParticleSystem[] particles;

    void Awake()
    {
        particles = GetComponentsInChildren<ParticleSystem>(true);
    }

    void LateUpdate()
    {
        foreach (ParticleSystem p in particles)
        {
            if (activeParticles && !p.isPlaying)
            {
                p.Play();
            }
            p.enableEmission = activeParticles;
        }
    }
}
