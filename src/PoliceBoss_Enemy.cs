using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The police boss. It keeps the enemies fighting at its side (the police it calls in), and its
/// states clear the dead ones out of that list every step.
/// </summary>
public class PoliceBoss_Enemy : Enemy_CharacterController
{
    public List<Enemy_CharacterController> backupEnemies = new List<Enemy_CharacterController>();

    /// <summary>
    /// Drops the enemies that died or were destroyed.
    /// </summary>
    public void CleanDeadEnemies()
    {
        backupEnemies.RemoveAll(e => e == null || !e.IsAlive);
    }
}
