/*
 * Missile shot that damages player layers when it explodes and, once struck by an attack, turns
 * back and homes on the nearest enemy. Explode adds an enemy-side blast before the inherited
 * explosion. HitByAttack performs the redirect a single time, rewriting the inherited target,
 * time, turnRate and horizontalSpeed.
 */
using System.Linq;
using Terrain.Dynamic_Elements;
using UnExt;
using UnityEngine;

namespace Enemies.EnemyTypes.Satellite {
    public class EnergyShot : Lifter_MissilePad_Missile
    {
        public LayerMask explosionLayersPlayer;
        /// <summary>
        /// Set on the first hit and never cleared here, so later hits leave the shot alone.
        /// </summary>
        private bool targettingEnemy;
        public int damageEnemies = 10;

        public float enemySeekTurnSpeed = 10f;

        protected override void Explode()
        {
            CombatSystem.DoEnemyExplosion(transform.position, explosionSize, damageEnemies, attack_Strength, attack_Type, explosionLayersPlayer, 0.25f, false);
            base.Explode();
        }

        public override void HitByAttack(Vector3 position, float damage, CombatSystem.Hit_Strength strength, CombatSystem.Damage_Type type) {
            if (!targettingEnemy) {
                // Rotates 144 to 180 degrees about its own up axis, so the shot heads roughly back
                // the way it came.
                transform.RotateAround(transform.position, transform.up, 180*Random.Range(0.8f, 1f));
                GetComponent<Collider>().enabled = false;
                targettingEnemy = true;

                Collider[] hits = Physics.OverlapSphere(transform.position, 1000, explosionLayersPlayer.value);

                if (hits.Any()) {

                    Debug.Log("Found " + hits.Length + " possible targets");

                    Enemy_CharacterController enemy = null;

                    float closestEnemyDist = float.MaxValue;

                    // Keeps the closest collider that has an Enemy_CharacterController, comparing
                    // squared distances; other colliders are ignored.
                    foreach (Collider col in hits) {
                        Enemy_CharacterController checkEnemy = col.GetComponent<Enemy_CharacterController>();
                        if (checkEnemy != null) {
                            float thisSqrDist = transform.position.sqrDistance(checkEnemy.transform.position);
                            if (enemy == null || thisSqrDist < closestEnemyDist) {
                                enemy = checkEnemy;
                                closestEnemyDist = thisSqrDist;
                            }
                        }
                    }

                    if (enemy != null) {
                        Debug.Log("targeting " + enemy.gameObject.name);
                        target = enemy.transform;
                        transform.rotation.SetFromToRotation(transform.forward, enemy.transform.position - transform.position);
                        time = 0;

                        // For the seek phase the turn rate switches to enemySeekTurnSpeed and
                        // horizontal speed doubles.
                        turnRate = enemySeekTurnSpeed;
                        horizontalSpeed *= 2;
                    } else {
                        Debug.Log("No enemy to target");
                        // With no enemy among the hits, the target is cleared.
                        target = null;
                    }

                } else {
                    target = null;
                }

            }
        }

    }
}
