/*
 * Boss whose laser options are drawn from a fixed pool according to phase. AfterStartSetup moves
 * the configured options into the private pool and empties laserOptions. ResetOptions fills
 * laserOptions with the first OptionsToSpawn entries and revives them. CheckOptions drops dead
 * entries, so GetNumberOfOptions then counts live ones. While the static canBeHarmed flag is
 * false, hits only flash the body and refresh the main part instead of lowering health.
 */
using System.Collections.Generic;
using static CombatSystem;
using UnityEngine;

public class Quassy_Enemy : Enemy_CharacterController
{
    private Quassy_Option[] allOptions;
    public Quassy_Option[] laserOptions;

    public static bool canBeHarmed = true;
    
    /// <summary>
    /// Set in AfterStartSetup and cleared on destroy only while it still points at this boss;
    /// ForceWalk goes through it.
    /// </summary>
    public static Quassy_Enemy _instance;

    [SerializeField]
    private int[] optionsPerPhase = { 4, 5, 6, 6 };

    public int GetNumberOfOptions() {
        return laserOptions.Length;
    }
    
    public override void AfterStartSetup()
    {
        allOptions = laserOptions;
        laserOptions = new Quassy_Option[0];

        _instance = this;
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        if (_instance == this) _instance = null;
    }

    public int Phase {
        get {
            // Phase equals the damage taken so far, so each lost health point advances one phase.
            return maxHealth - currentHealth;
        }
    }

    public int OptionsToSpawn
    {
        get
        {
            // The index is capped at the last entry: with the defaults, phase 0 spawns 4, phase 1
            // spawns 5 and phase 2 onward spawns 6, but never more than the pool holds.
            int i = Mathf.Min(Phase, optionsPerPhase.Length - 1);

            return Mathf.Min(optionsPerPhase[i], allOptions.Length);
        }
    }

    public void ResetOptions()
    {
        laserOptions = new Quassy_Option[OptionsToSpawn];
        for(int i = 0; i < laserOptions.Length; ++i)
        {
            laserOptions[i] = allOptions[i];
        }

        foreach(Quassy_Option q in laserOptions)
        {
            q.Revive();
        }
    }

    public void CheckOptions()
    {
        List<Quassy_Option> options = new List<Quassy_Option>();

        foreach(Quassy_Option q in laserOptions)
        {
            if (q.isLive) options.Add(q);
        }

        laserOptions = options.ToArray();
    }

    protected override void HitByAttack(int amount, Damage_Type type, Hit_Strength strength)
    {
        // Refreshes the enemies on the first part's Quassy_Part component.
        Quassy_Part mainPart = parts[0].GetComponent<Quassy_Part>();
        mainPart.RefreshEnemies();
    }

    public static void ForceWalk()
    {
        _instance.SetWalk();
    }

    public override void ReceiveDamage(int amount, Damage_Type type, Hit_Strength strength)
    {
        if (canBeHarmed) base.ReceiveDamage(amount, type, strength);
        else
        {
            float amountPercentage = ((float)amount) / (float)currentHealth;

            lastDamagedType = type;

            float magnitude = .5f;
            switch (strength)
            {
                case Hit_Strength.SCRATCH:
                    magnitude = highlightScratch;
                    break;
                case Hit_Strength.SOFT:
                    magnitude = highlightSoft;
                    break;
                case Hit_Strength.MEDIUM:
                    magnitude = highlightMedium;
                    break;
                case Hit_Strength.HARD:
                    magnitude = highlightHard;
                    break;
                case Hit_Strength.UNBLOCKABLE:
                    magnitude = highlightUnblockable;
                    break;
                default:
                    Debug.LogError("Unknown damage strength value '" + strength + "'");
                    break;
            }

            Color c = Color.white;
            // DIRECT damage returns here, so it neither refreshes the main part nor flashes.
            switch (type)
            {
                case Damage_Type.PHYSICAL:
                    c = highlightPhysical;
                    break;
                case Damage_Type.PLASMA:
                    c = highlightPlasma;
                    break;
                case Damage_Type.ELECTRICITY:
                    c = highlightElectric;
                    break;
                case Damage_Type.DIRECT:
                    return;
                default:
                    Debug.LogError("Unknown damage type value '" + type + "'");
                    break;
            }

            HitByAttack(amount, type, strength);

            // The flash strength comes from the hit strength and its color from the damage type.
            StartCoroutine(DamageHighlight(magnitude, highlightTime, c));
        }
    }
}
