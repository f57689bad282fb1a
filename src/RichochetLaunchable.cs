/*
 * Ninja star that, after damaging an enemy, turns toward the nearest enemy it has not yet hit. It
 * overrides ResolveCollisions to count bounces in currentbounces and calls Bounce. Bounce searches
 * a sphere ahead for a new target and destroys the star when it finds none. DoLaunch resets
 * collidedWith and currentbounces after the base launch, so each throw starts fresh.
 */
using System.Collections.Generic;
using UnityEngine;

public class RichochetLaunchable : NinjaStarLaunchable {

    /// <summary>
    /// Enemies already damaged by this throw; Bounce never chooses them as targets again.
    /// </summary>
    List<Enemy_CharacterController> collidedWith;
    public int numberBounces = 3;
    int currentbounces;
    public float targettingRadious = 15;


    protected override void ResolveCollisions()
    {
        if (cols.Count > 0)
        {
            Enemy_CharacterController e = null;
            HitBlocker b = null;
            Collider lowestCollBlocker = cols[0];
            Collider lowestColl = cols[0];

            foreach (Collider c in cols)
            {
                // Enemies are found through CombatSystem.GetEnemyController instead of the
                // ancestor search used by the base class.
                Enemy_CharacterController enem = CombatSystem.GetEnemyController(c);
                HitBlocker b1 = c.GetComponent<HitBlocker>();
                if (enem && enem.CapCollider != null)
                {
                    if (e == null || Vector3.Distance(enem.CapCollider.bounds.center, lastPos) < Vector3.Distance(lowestColl.bounds.center, lastPos))
                    {
                        e = enem;
                        lowestColl = enem.CapCollider;
                    }
                }
                if (b1)
                {
                    if (b == null || Vector3.Distance(c.bounds.center, lastPos) < Vector3.Distance(lowestCollBlocker.bounds.center, lastPos))
                    {
                        b = b1;
                        lowestCollBlocker = c;
                    }
                }



            }
            if(e)
            {
                // Only the first contact with each enemy is resolved here.
                if (!collidedWith.Contains(e))
                {
                    collidedWith.Add(e);




                    cols = new List<Collider>();

                    if (b != null)
                    {
                        if (source)
                            source.PlayOneShot(clip);
                        // e is never null at this point, so the blocker is used only when it is
                        // closer to lastPos than the enemy's capsule.
                        if (e == null || Vector3.Distance(lowestCollBlocker.bounds.center, lastPos) < Vector3.Distance(lowestColl.bounds.center, lastPos))
                        {
                            b.DoBlock(Level_Controller.player, strength, false);
                            // After a block, the star is destroyed once the bounce limit is
                            // reached, whether or not it is piercing.
                            if (currentbounces == numberBounces)
                            {
                                hitParticles.transform.parent = null;
                                hitParticles.Simulate(0.005f);
                                hitParticles.Play();
                                Destroy(gameObject);
                            }
                            else
                            {
                                Bounce();
                            }
                        }
                        else
                        {
                            CombatSystem.DoEnemyDamageWithoutPause(e, damage, strength, type, dir, transform.position);
                            if (lowestColl && lowestColl.enabled && shotCollider.enabled && lowestColl.gameObject.activeInHierarchy)
                            {
                                Physics.IgnoreCollision(lowestColl, shotCollider);
                            }
                            transform.position = previousPos;
                            // With numberBounces at 3, a non-piercing star bounces after hits one
                            // to three as the count rises from 0 to 3, and it is destroyed on the
                            // fourth hit; a piercing star keeps bouncing until Bounce finds no
                            // target.
                            if (destroyOnAnyCollision && currentbounces == numberBounces)
                                Destroy(gameObject);
                            else
                            {
                                Bounce();
                            }

                        }
                    }
                    else if (e != null)
                    {
                        if (source)
                            source.PlayOneShot(clip);
                        CombatSystem.DoEnemyDamageWithoutPause(e, damage, strength, type, dir, transform.position);
                        if (lowestColl && lowestColl.enabled && shotCollider.enabled && lowestColl.gameObject.activeInHierarchy)
                        {
                            Physics.IgnoreCollision(lowestColl, shotCollider);
                        }
                        transform.position = previousPos;
                        if (e.GetComponent<Movable_Element>() != null)
                        {
                            e.GetComponent<Movable_Element>().Hit(transform.position, damage, strength, type);
                        }
                        if (destroyOnAnyCollision && currentbounces == numberBounces)
                            Destroy(gameObject);
                        else
                        {
                            Bounce();
                        }
                    }
                }
            }
            else if (e == null || destroyOnAnyCollision)
            {
                if (source)
                    source.PlayOneShot(clip);
                hitParticles.transform.parent = null;
                hitParticles.Simulate(0.005f);
                hitParticles.Play();
                Destroy(gameObject);
            }
        }
    }

    void Bounce()
    {
        currentbounces++;
        // The sphere is centred targettingRadious ahead of the star with that same radius, so any
        // point inside it lies at most twice the radius from the star, which is the starting value
        // of lowestDist.
        Collider[] enemyColl = Physics.OverlapSphere(transform.position+transform.forward*targettingRadious, targettingRadious, ~LayerMask.NameToLayer("Enemies"));
        float lowestDist = targettingRadious*2;
        Enemy_CharacterController lowest = null;
        foreach (Collider c in enemyColl)
        {
            Enemy_CharacterController e = CombatSystem.GetEnemyController(c);
            if (e && Vector3.Distance(e.transform.position, transform.position) < lowestDist && !collidedWith.Contains(e))
            {
                lowestDist = Vector3.Distance(e.transform.position, transform.position);
                lowest = e;
            }

        }
        // The new direction aims at the chosen enemy's upper body; if there is no candidate, the
        // star is destroyed.
        if(lowest != null)
            dir = (lowest.position_upperBody.position-transform.position).normalized;
         else
            Destroy(gameObject);
    }


    public override void DoLaunch(int launchType, LaunchableWeaponController launcher, Enemy_CharacterController target, float amount = 1)
    {
        base.DoLaunch(launchType, launcher, target, amount);
        // The list must exist before the first FixedUpdate, because ResolveCollisions reads it.
        collidedWith = new List<Enemy_CharacterController>();
        currentbounces = 0;
    }

}
