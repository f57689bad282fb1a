/*
 * For the length of the air slam, adds the cleaver's strength bonus to every attack's hit
 * strength. SetAttack keeps the earlier strengths, and EndAttack writes them back from that array,
 * so EndAttack relies on SetAttack having filled it.
 */
using UnityEngine;
using static CombatSystem;

public class Cleaver_AirDown_State : Katana_AirSlamGround_State
{
    Hit_Strength[] previousStrenght;

    public override void SetAttack()
    {
        base.SetAttack();
        Cleaver_Controller controller = GetComponent<Cleaver_Controller>();
        int attackStrengthMod = (int)controller.attackStrengthToAdd.Value;
        previousStrenght = new Hit_Strength[attacks.Length];
        for (int i = 0; i < attacks.Length; i++)
        {
            previousStrenght[i] = attacks[i].attack_Strength;
            // Clamped to 0..4: strength 1 with a bonus of -2 gives 0, not -1.
            attacks[i].attack_Strength = (Hit_Strength)Mathf.Clamp((int)attacks[i].attack_Strength + attackStrengthMod, 0, 4);
        }
    }

    public override void EndAttack()
    {
        base.EndAttack();
        for (int i = 0; i < attacks.Length; i++)
        {
            attacks[i].attack_Strength = previousStrenght[i];
        }
    }
}
