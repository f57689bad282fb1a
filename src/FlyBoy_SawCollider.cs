using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cutting edge of an enemy's saw or drill, a trigger collider on the part's piece. While
/// SawActive, whatever touches it is cut once per activation: the player takes the saw's damage,
/// and so does any other enemy in the way; the saw's own enemy is never cut.
/// </summary>
public class FlyBoy_SawCollider : MonoBehaviour
{
    /// <summary>
    /// The part that carries the saw; its enemy adds its damage boost to every cut.
    /// </summary>
    public EnemyPart part;
    public int damage = 1;
    public CombatSystem.Damage_Type damageType = CombatSystem.Damage_Type.PHYSICAL;
    public CombatSystem.Hit_Strength hitStrength = CombatSystem.Hit_Strength.MEDIUM;

    bool sawActive;
    List<Collider> cut = new List<Collider>();

    /// <summary>
    /// Switching the saw on starts a new activation, so everything may be cut again.
    /// </summary>
    public bool SawActive
    {
        get
        {
            return sawActive;
        }
        set
        {
            if (value && !sawActive)
            {
                cut.Clear();
            }
            sawActive = value;
        }
    }

    void OnTriggerEnter(Collider coll)
    {
        Touch(coll);
    }

    /// <summary>
    /// Also catches what was already inside the saw when it was switched on.
    /// </summary>
    void OnTriggerStay(Collider coll)
    {
        Touch(coll);
    }

    void Touch(Collider coll)
    {
        if (!SawActive || !part || !part.enemy || cut.Contains(coll))
        {
            return;
        }
        cut.Add(coll);
        EvaluateImpact(coll);
    }

    /// <summary>
    /// Called once per activation for each collider the active saw touches.
    /// </summary>
    protected virtual void EvaluateImpact(Collider coll)
    {
        if (!SawActive)
        {
            return;
        }
        Player_CharacterController player = coll.gameObject.GetComponent<Player_CharacterController>();
        Enemy_CharacterController hitEnemy = CombatSystem.GetEnemyController(coll);
        if (player)
        {
            CombatSystem.DoPlayerDamage(player, damage + part.enemy.damageBoost, hitStrength, damageType, transform.position, true);
        }
        else if (hitEnemy && hitEnemy != part.enemy && hitEnemy.IsAlive)
        {
            CombatSystem.DoEnemyDamageWithoutPause(hitEnemy, damage + part.enemy.damageBoost, hitStrength, damageType, hitEnemy.transform.position - transform.position, transform.position);
        }
    }
}
