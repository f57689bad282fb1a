/*
 * Static bookkeeping, shared by all enemies, that limits how many enemies are aggressive and how
 * many attacks start together. Enemies ask CanBeAggressive and CanBeginAttack for permission and
 * report through SetAggressive, SetNotAggressive and AttackBegan; CombatSystem also calls
 * SetAggressive for enemies it hits. Reset installs the per-level limits.
 */
using UnityEngine;
using System.Collections.Generic;
public static class Combat_Director
{
    private static List<Enemy_CharacterController> currentAggressiveEnemies =  new List<Enemy_CharacterController>();
    private static int maxAggressiveEnemies = 2;
    private static float timeBetweenAttacks = 2.0f;
    private static int maxSimultaneousAttacks = 2;

    private static float timeLastAttackBegan = 0;
    private static float timeLastAttackWillEnd = 0;
    private static int currentSimultaneousAttacks = 0;

    public static int numberEnemiesKilledInLevel = 0;

    public static void Clear() {
        currentAggressiveEnemies = new List<Enemy_CharacterController>();
    }

    public static void Reset(int maxAggressiveEnemies, float timeBetweenAttacks, int maxSimultaneousAttacks) {

        currentAggressiveEnemies = new List<Enemy_CharacterController>();
        numberEnemiesKilledInLevel = 0;
        Combat_Director.maxAggressiveEnemies = maxAggressiveEnemies;
        Combat_Director.timeBetweenAttacks = timeBetweenAttacks;
        Combat_Director.maxSimultaneousAttacks = maxSimultaneousAttacks;
    }

    // IS GIVEN PERMISSION TO BE AGGRESSIVE, NOT ORDERED
    public static bool CanBeAggressive() {

        // SetAggressive does not check this cap, so enemies that are hit can push the count above
        // maxAggressiveEnemies.
        if(currentAggressiveEnemies.Count < maxAggressiveEnemies) {

            return true;
        }
        else {
            return false;
        }
    }

    public static void SetAggressive(Enemy_CharacterController enemy) {

        if (currentAggressiveEnemies.Contains(enemy) == false) {

            currentAggressiveEnemies.Add(enemy);
        }
    }

    public static bool IsAggressive(Enemy_CharacterController enemy) {
        return currentAggressiveEnemies.Contains(enemy);
    }

    public static void SetNotAggressive(Enemy_CharacterController enemy) {
        if (currentAggressiveEnemies.Contains(enemy) == true)
        {

            currentAggressiveEnemies.Remove(enemy);
        }
    }

    /// <summary>
    /// The counter resets once real time passes the latest known attack end plus
    /// timeBetweenAttacks. Example with a limit of 2 and a gap of 2: one-second attacks starting at
    /// 10 and 10.5 end at 11.5, so a third is refused until after 13.5.
    /// </summary>
    public static bool CanBeginAttack() {
        if ((timeLastAttackWillEnd + timeBetweenAttacks) < Time.realtimeSinceStartup)
        {
            currentSimultaneousAttacks = 0;
        }

        if (currentSimultaneousAttacks < maxSimultaneousAttacks) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts the attack and pushes the end time later if this one finishes after the current end,
    /// in the same real-time seconds.
    /// </summary>
    public static void AttackBegan(float time) {
        currentSimultaneousAttacks++;
        timeLastAttackBegan = Time.realtimeSinceStartup;

        if ((timeLastAttackBegan + time) > timeLastAttackWillEnd) {
            timeLastAttackWillEnd = timeLastAttackBegan + time;
        }

    }
}
