/*
 * Handles the visuals and trigger for the kinetic repulser. KineticRepulser_Controller sets its
 * size and colour from the charge ratio and switches it on and off. While it is on, its trigger
 * collider hits any enemy it touches. Each hit damages, knocks down or stuns the enemy, then calls
 * SubtractHitEnergy on the controller to cut the charge.
 */
using UnityEngine;

public class RepulseSphere_Controller : MonoBehaviour {

    public Color firstSphereColor, secondSphereColor, finalSphereColor;
    public float sphereWobbleSize = 0.1f;
    public ParticleSystem repulseParticles1, repulseParticles2;
    public KineticRepulser_Controller RepulserController;
    /// <summary>
    /// Makes the particles start only once per activation until DeActivateSphere clears the flag.
    /// </summary>
    bool hasplayed = false;

    public void DeActivateSphere()
    {
        // Disabling the collider stops further OnTriggerEnter contacts while the sphere is off.
        this.GetComponent<SphereCollider>().enabled = false;
        hasplayed = false;
        repulseParticles1.Stop();
    }

    public void ActivateSphere()
    {
        if (!hasplayed)
        {
            hasplayed = true;
                repulseParticles1.Simulate(0.0005f, true);
                repulseParticles2.Simulate(0.0005f, true);
                repulseParticles1.Play();
                repulseParticles2.Play();
            this.GetComponent<SphereCollider>().enabled = true;
        }
    }

    public void SetSphereSize(float ratio, float size)
    {
        

        // The growth is eased: 1 + sin(-π/2 + π/2·r) equals 1 - cos(π/2·r), which is 0 at r = 0
        // and 1 at r = 1. A wobble term rising to sphereWobbleSize is added. With size 2, wobble
        // 0.1 and r = 0.5 this gives 2·0.293 + 0.071 ≈ 0.66.
        float total = (1.0f + Mathf.Sin(-Mathf.PI / 2.0f + Mathf.PI / 2.0f * ratio)) * size
            + Mathf.Sin(Mathf.PI / 2.0f * ratio) * sphereWobbleSize;

        // An empty charge gives 0, so the sphere never shrinks below a scale of 0.1.
        total = Mathf.Max(0.1f, total);

        // Colour follows the same eased factor until the ratio reaches 0.99, then switches to
        // finalSphereColor.
        Color currentColor = (ratio < 0.99f) ? Color.Lerp(firstSphereColor, secondSphereColor, 1.0f + Mathf.Sin(-Mathf.PI / 2.0f + Mathf.PI / 2.0f * ratio)) : finalSphereColor;

        this.transform.localScale = new Vector3(total, total, total);
        this.GetComponent<MeshRenderer>().material.SetColor("_TintColor", currentColor);

        // Both the sphere and the second particle system are raised by half the upgraded full
        // size, whatever the current ratio.
        transform.localPosition = new Vector3(0.0f, (float)RepulserController.sphereSize /2.0f, 0.0f);
        repulseParticles2.gameObject.transform.localPosition = new Vector3(0.0f, (float)RepulserController.sphereSize / 2.0f, 0.0f);
    }


    void OnTriggerEnter(Collider coll)
    {
        Enemy_CharacterController enemyController = CombatSystem.GetEnemyController(coll);
        if (enemyController != null)
        {
            int unitDmg = (int)RepulserController.damageOnRepulse;
            CombatSystem.Hit_Strength repulseStr = RepulserController.RepulseStrength;
            // Positive damage goes through CombatSystem with a direction from the sphere's centre
            // to the enemy.
            if (unitDmg > 0)
            {
                CombatSystem.DoEnemyDamageWithPause(enemyController, unitDmg, repulseStr, CombatSystem.Damage_Type.PHYSICAL, coll.transform.position - this.transform.position, coll.transform.position, true);

            }
            else if (enemyController.interruptible)
            {
                // Compares enum ordinals, so a repulse exactly equal to the enemy's resistance
                // still knocks it down.
                if ((int)repulseStr >= (int)enemyController.knockedDownResistance)
                {
                    enemyController.SetKnockDown();
                    MainAudioController.PlaySound(Audio.SoundType.Physical, this.transform.position);
                    Level_Controller._instance.HitPause(CombatSystem.hit_Pause_Light);

                }
                else
                {
                    enemyController.SetHitStun();
                    MainAudioController.PlaySound(Audio.SoundType.PhysicalResist, this.transform.position);
                    Level_Controller._instance.HitPause(CombatSystem.hit_Pause_Light);
                }
            }
            // Every enemy contact cuts the charge, including a non-interruptible enemy hit with
            // zero damage.
            RepulserController.SubtractHitEnergy();
        }
    }
}
