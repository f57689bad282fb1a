/*
 * Base glove attack state: SetAttack adds the gloves' damage bonus to the player and multiplies
 * the player's speed factor, and EndAttack reverses both. The gloves grow along growCurve during
 * the attack.
 */
using UnityEngine;

public class ChampionshipGloves_StandardAttack_State : CharacterAttackState
{
    float sp;
    int dm;

    CombatSystem.Damage_Type dt;
    public bool changetype = true;

    public AnimationCurve growCurve;
    public Transform[] gloves;
    

    public override void SetAttack()
    {
        dm = GetComponent<ChampionshipGlobes_Controller>().GetDamageBoost();
        // SetAttack and EndAttack must run as a pair, since EndAttack subtracts dm and divides by
        // sp. For example, a speed factor of 1 with sp 1.5 becomes 1.5 and then returns to 1,
        // which needs sp to be non-zero.
        CharacterState.player.damageBoost = CharacterState.player.damageBoost + dm;
        sp = GetComponent<ChampionshipGlobes_Controller>().GetSpeedFactor();
        CharacterState.player.speedFactor = CharacterState.player.speedFactor * sp;
        if (changetype)
        {
            dt = GetComponent<ChampionshipGlobes_Controller>().GetDamageType();
        }
        // With changetype set, every attack of this state takes the gloves' damage type.
        foreach (Player_Attack a in attacks)
        {
            if (changetype)
            {
                a.attack_Type = dt;
            }
        }
    }

    public override void UpdateAnimation()
    {
        foreach (Transform t in gloves)
        {
            // Uniform scale is one plus the curve value, so a curve value of 0.3 gives a scale of
            // 1.3.
            t.localScale = Vector3.one + Vector3.one * growCurve.Evaluate(currentTimeInOperation / (UpgradeValue<float>)(duration));
        }
    }
    
    public override void EndAttack()
    {
        CharacterState.player.damageBoost = CharacterState.player.damageBoost - dm;
        CharacterState.player.speedFactor = CharacterState.player.speedFactor / sp;
        foreach (Transform t in gloves)
        {
            t.localScale = Vector3.one;
        }
    }

    public override void SetEndState()
    {
        if (!goesIntoFall)
        {
            CharacterState.player.SetFall();
        }
        else
        {
            CharacterState.player.SetWalk();
        }
    }
}
