/*
 * Tracks enemies inside this trigger collider, adding each once on enter and removing it on exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class BdssTrigger : MonoBehaviour {
    private List<Enemy_CharacterController> enemies = new List<Enemy_CharacterController> ();

    private void OnTriggerEnter (Collider col) {
        Enemy_CharacterController enemy = CombatSystem.GetEnemyController(col);
        if (enemy != null) {
            if (!enemies.Contains (enemy)) {
                enemies.Add (enemy);
            }
        }
    }

    private void OnTriggerExit (Collider col) {
        Enemy_CharacterController enemy = CombatSystem.GetEnemyController(col);
        if (enemy != null) {
            if (enemies.Contains (enemy)) {
                enemies.Remove (enemy);
            }
        }
    }

    /// <summary>
    /// Rebuilds the list without destroyed or dead enemies, so one that dies inside the trigger
    /// stops counting even without an exit event.
    /// </summary>
    public int GetNumberEnemies () {
        List<Enemy_CharacterController> tmp = new List<Enemy_CharacterController> ();

        foreach (var item in enemies) {
            if (item != null && item.currentHealth > 0) {
                tmp.Add (item);
            }
        }

        enemies = tmp;

        return tmp.Count;
    }
}
