using UnityEngine;

/// <summary>
/// Base for timed enemy effects, the enemy side of Player_Modifier. The enemy's controller keeps
/// the active ones in its modifiers list: AddModifier initializes one, FixedUpdate advances it
/// and ends it once timeEllapsed reaches modifierLength (a negative length never expires), and
/// LateUpdate gives it DoLateUpdate.
/// </summary>
public class Enemy_Modifier : MonoBehaviour
{
    public GameObject modifier_Particle;
    public GameObject owned_Particle;
    public float timeEllapsed;

    /// <summary>
    /// When set, the component is destroyed once the modifier ends.
    /// </summary>
    public bool autoKill;
    public float modifierLength = -1f;

    public void InitializeModifier(Enemy_CharacterController enemy)
    {
        timeEllapsed = 0f;

        // The particle is created once per component and parented to the enemy; a modifier that is
        // initialized again restarts the particle it already owns.
        if (modifier_Particle != null && owned_Particle == null)
        {
            owned_Particle = (GameObject)Instantiate(modifier_Particle, enemy.transform.position + enemy.transform.up * 0.5f, enemy.transform.rotation);
            owned_Particle.transform.parent = enemy.transform;
            ParticleSystem particle = owned_Particle.GetComponent<ParticleSystem>();
            if (particle)
            {
                particle.Simulate(Time.deltaTime);
                particle.Play();
                particle.loop = true;
            }
        }
        else if (owned_Particle != null && owned_Particle.GetComponent<ParticleSystem>())
        {
            owned_Particle.GetComponent<ParticleSystem>().Play();
        }

        DoInit(enemy);
    }

    public void UpdateModifier(Enemy_CharacterController enemy)
    {
        timeEllapsed += Time.deltaTime;

        DoUpdate(enemy);
    }

    /// <summary>
    /// Runs the effect's per-frame logic without advancing timeEllapsed.
    /// </summary>
    public void UpdateWithoutTimeIncrease(Enemy_CharacterController enemy)
    {
        DoUpdate(enemy);
    }

    /// <summary>
    /// Ends the effect. A modifier still in the enemy's list is taken out of it through
    /// RemoveModifier, which comes back here once, so DoEnd runs a single time either way.
    /// </summary>
    public void EndModifier(Enemy_CharacterController enemy)
    {
        if (enemy.modifiers.Contains(this))
        {
            enemy.RemoveModifier(this);
            return;
        }

        timeEllapsed = 0f;

        if (owned_Particle != null && owned_Particle.GetComponent<ParticleSystem>())
        {
            owned_Particle.GetComponent<ParticleSystem>().Stop();
        }

        DoEnd(enemy);
    }

    #region Abstracts
    public virtual void DoInit(Enemy_CharacterController enemy)
    {
    }

    public virtual void DoUpdate(Enemy_CharacterController enemy)
    {
    }

    public virtual void DoLateUpdate(Enemy_CharacterController enemy)
    {
    }

    public virtual void DoEnd(Enemy_CharacterController enemy)
    {
    }
    #endregion
}
