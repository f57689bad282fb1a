/*
 * Detonates all subscribed charges once per attack. When elapsed time reaches explodePoint of the
 * duration (0.5 of 2 s is 1 s), ExplodeAll runs and a click effect plays; SetAttack rearms the
 * trigger.
 */
using Pool;
using UnityEngine;

public class C4Trigger : AdvancedWeaponAttack
{
    public C4Controller launcher;
    private bool exploded;

    public float explodePoint = 0.5f;

    [SerializeField]
    private ParticlePool clickPool;

    public override void SetAttack()
    {
        base.SetAttack();
        exploded = false;
    }

    public override void UpdateMovement()
    {
        base.UpdateMovement();
        
        if(currentTimeInOperation / duration >= explodePoint && !exploded){
            //explode

            launcher.ExplodeAll();

            clickPool.Play(transform.position);
            exploded = true;
        }
    }
}
