/*
 * Slow-time effect that cuts the speed factor of nearby enemies to 5% and adds damageBoost to the
 * player while active. Each update rescans a 20 unit sphere around the player: new living enemies
 * that are not hit-stunned or knocked down are slowed and listed, and listed ones that die or
 * become stunned are restored and dropped. At the end every listed enemy is restored and the boost
 * removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Spectralizer_SlowTime_Modifier : Player_Modifier {
    private List<Enemy_CharacterController> enemies;
    public int damageBoost = 1;
    private float timeFactor = 0.05f;
    private float slowRadious = 20f;
    private bool activated;

    public override void DoInit (Player_CharacterController player) {
        autoKill = true;
        enemies = new List<Enemy_CharacterController> ();
        GetEnemies ();
    }

    public override void DoUpdate (Player_CharacterController player) {
        GetEnemies ();

        // The boost is added on the first update, not at init, and the flag keeps it from
        // stacking.
        if (!activated) {
            activated = true;
            player.damageBoost = player.damageBoost + damageBoost;
        }
    }

    public override void DoEnd (Player_CharacterController player) {
        ReleaseEnemies ();

        if (activated) {
            activated = false;
            player.damageBoost = player.damageBoost - damageBoost;
        }
    }

    private void GetEnemies () {
        Collider[] cols = Physics.OverlapSphere (Level_Controller.player.transform.position, slowRadious, ~LayerMask.NameToLayer ("Enemies"));

        for (int i = 0; i < cols.Length; i++) {
            if (cols[i].gameObject.GetComponent<Enemy_CharacterController> () && cols[i].gameObject.GetComponent<Enemy_CharacterController> ().currentState) {
                // An enemy at speed factor 1 drops to 0.05; dividing by the same 0.05 later brings
                // it back to 1.
                if (!enemies.Contains (cols[i].gameObject.GetComponent<Enemy_CharacterController> ()) && cols[i].gameObject.GetComponent<Enemy_CharacterController> ().currentHealth > 0 && cols[i].gameObject.GetComponent<Enemy_CharacterController> ().currentState.type != EnemyState.StateType.HIT_STUN && cols[i].gameObject.GetComponent<Enemy_CharacterController> ().currentState.type != EnemyState.StateType.KNOCKED_DOWN) {
                    enemies.Add (cols[i].gameObject.GetComponent<Enemy_CharacterController> ());
                    cols[i].gameObject.GetComponent<Enemy_CharacterController> ().speedFactor = cols[i].gameObject.GetComponent<Enemy_CharacterController> ().speedFactor * timeFactor;
                } else if (enemies.Contains (cols[i].gameObject.GetComponent<Enemy_CharacterController> ())) {
                    if (cols[i].gameObject.GetComponent<Enemy_CharacterController> ().currentHealth <= 0 || cols[i].gameObject.GetComponent<Enemy_CharacterController> ().currentState.type == EnemyState.StateType.HIT_STUN || cols[i].gameObject.GetComponent<Enemy_CharacterController> ().currentState.type == EnemyState.StateType.KNOCKED_DOWN) {
                        enemies.Remove (cols[i].gameObject.GetComponent<Enemy_CharacterController> ());
                        cols[i].gameObject.GetComponent<Enemy_CharacterController> ().speedFactor = cols[i].gameObject.GetComponent<Enemy_CharacterController> ().speedFactor / timeFactor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Enemies that left the sphere are still listed, so they stay slowed until this runs.
    /// </summary>
    private void ReleaseEnemies () {
        foreach (var enemy in enemies) {
            enemy.speedFactor = enemy.speedFactor / timeFactor;
        }
    }
}
