/*
 * Ranged attack that releases pooled shots swept across an arc around the muzzle's up axis over
 * the state's duration. ValueState offers it only when it is off cooldown, within range of the
 * level target and unobstructed. SetBehaviour resets the timers, and UpdateBehaviour fires on a
 * fixed schedule, then moves to the next state.
 */
using Pool;
using UnExt;
using UnityEngine;

namespace Enemies.EnemyTypes.Satellite {
    public class Satellite_SpreadAttack_State : Enemy_AdvancedAttack {
        [SerializeField]
        private int numShots;

        [SerializeField]
        private float spreadDegrees = 30;

        [SerializeField]
        private float cooldown = 1;

        [SerializeField]
        private float range = 10;

        [SerializeField]
        private ObjectPool shots;

        [SerializeField]
        private Transform muzzle;

        [SerializeField]
        private float shotVelocity = 5;

        [SerializeField]
        private float shotSpread = 3;

        public float Range {
            get {
                return range;
            }
        }

        private float lastAttackTime;
        private bool IsOnCooldown {
            get {
                // Cooldown counts from the last stamp set in SetBehaviour or EndAdvanceState:
                // stamped at t=10 with cooldown 1, the attack is blocked until t=11.
                return Time.time < lastAttackTime + cooldown;
            }
        }

        private float nextShotTime = 0;
        private float spreadTime = 0;

        private bool IsInRange(Transform target) {
            return transform.position.sqrDistance(target.position) < Range * Range;
        }

        public override float ValueState() {
            Transform target = Level_Controller.targetPos;

            if(IsOnCooldown || !IsInRange(target) || !enemy.IsUnobstructed()) {              
                return -1.0f;
            }
            return standardValuation;
        }

        public override void SetBehaviour() {
            base.SetBehaviour();
            lastAttackTime = Time.time;
            nextShotTime = 0;
            spreadTime = 0;
        }

        public override void UpdateBehaviour() {
            base.UpdateBehaviour();
            spreadTime += Time.deltaTime;

            // At most one shot fires per frame. With duration 2 and numShots 4 the slots are 0,
            // 0.5, 1, 1.5 and 2; the fifth shot pushes nextShotTime to 2.5, past duration, which
            // ends the state.
            if(spreadTime > nextShotTime) {
                float start = -spreadDegrees / 2;
                float end = start + spreadDegrees;

                // spreadDegrees 30 sweeps from -15 to +15 degrees; halfway through the duration
                // the shot goes straight along the muzzle.
                float currentAngle = Mathf.Lerp(start, end, spreadTime / duration);

                Quaternion shotRotation = Quaternion.AngleAxis(currentAngle, muzzle.up) * muzzle.rotation;
                var shot = shots.Provide(muzzle.position, shotRotation);

                shot.GetComponent<Rigidbody>().isKinematic = false;
                shot.GetComponent<Rigidbody>().velocity = (shotRotation * Vector3.forward) * shotVelocity + (Random.insideUnitSphere * shotSpread);
                shot.gameObject.SetActive(true);

                nextShotTime += duration / numShots;

                if(nextShotTime > duration) {
                    SetNextState();
                }
            }
        }

        public override void EndAdvanceState() {
            base.EndAdvanceState();
            lastAttackTime = Time.time;
        }
    }
}
