/*
 * Player attack state for the police head's area blast. SetAttack zeroes the head's cooldown,
 * remembers both lights' set intensities and turns them on from zero. UpdateMovement scales the
 * lights along their curves by the attack's progress. Once progress passes activationTime, it
 * plays the particle effect and hits each enemy within the head's radius a single time. EndAttack
 * turns the lights off and restores their intensities.
 */
using UnityEngine;

public class PoliceHead_WaveAttack : CharacterAttackState  
{
    /// <summary>
    /// A fraction of the attack duration rather than seconds: with 0.5 the blast fires once more
    /// than half the duration has passed.
    /// </summary>
    public float activationTime = 0.5f;
    public AnimationCurve light1Curve;
    public Light light1;
    private float light1intensity;
    public AnimationCurve light2Curve;
    public Light light2;
    private float light2intensity;
    public ParticleSystem boomParticle;
    PoliceHead head;
    bool done;
    
    public LayerMask explosionLayers;

    /// <summary>
    /// Looks up the PoliceHead on the same object only when first needed, so that component must be
    /// present there. The attack is allowed only when its cooldown is ready and the base check
    /// passes.
    /// </summary>
    public override bool CheckSet()
    {
        if(head == null)
        {
            head = GetComponent<PoliceHead>();
        }
        return head.CanAttack() && base.CheckSet ();
    }

    public override void SetAttack()
    {
        if(head == null)
        {
            head = GetComponent<PoliceHead>();
        }
        head.cooldownTimer = 0;
        done = false;
        light1.enabled = true;
        // The set intensity is kept so the curves scale against it and EndAttack can restore it.
        light1intensity = light1.intensity;
        light1.intensity = 0;
        light2.enabled = true;
        light2intensity = light2.intensity;
        light2.intensity = 0;
    }
    public override void EndAttack()
    {
        light1.enabled = false;
        light1.intensity = light1intensity;
        light2.enabled = false;
        light2.intensity = light2intensity;
    }
    
    public override void UpdateMovement()
    {
        base.UpdateMovement();
        // Curves are evaluated at a progress that goes from 0 to 1 over the duration. For example,
        // a curve value of 0.5 gives half the stored intensity.
        light1.intensity = light1intensity * light1Curve.Evaluate(currentTimeInOperation/(float)duration);
        light2.intensity = light2intensity * light2Curve.Evaluate(currentTimeInOperation/(float)duration);
        if(!done && currentTimeInOperation/(float)duration > activationTime)
        {
            // Set before the overlap test so the blast happens only once per attack.
            done = true;
            boomParticle.Play();
            Collider[] colliders = Physics.OverlapSphere(transform.position, (float)GetComponent<PoliceHead>().radious, explosionLayers);
            foreach(Collider c in colliders)
            {
                Enemy_CharacterController enemyHit = CombatSystem.GetEnemyController(c);
                CombatSystem.Hit_Strength strength = GetComponent<PoliceHead>().GetStrength();
                // Colliders with no enemy controller are skipped.
                if(!enemyHit)
                {
                    continue;
                }
                // Compared as ints. An enemy is knocked down when its knockdown resistance is at
                // or below the head's strength, and is only hit-stunned otherwise.
                if((int)enemyHit.knockedDownResistance <= (int)strength)
                {
                    enemyHit.SetKnockDown();
                }
                else{
                    enemyHit.SetHitStun();                    
                }
            }
        }
    }
}
