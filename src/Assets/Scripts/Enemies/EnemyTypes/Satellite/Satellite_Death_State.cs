/*
 * Turns a destroyed satellite into a falling, spinning, shrinking wreck that removes itself.
 * SetBehaviour runs the one-off effects: it turns gravity on, releases the death parts, plays the
 * explosion with a camera shake and stops the Orbit. UpdateBehaviour then spins and shrinks the
 * enemy each frame until it is destroyed.
 */
using Terrain.Dynamic_Elements;
using UnityEngine;

namespace Assets.Scripts.Enemies.EnemyTypes.Satellite {
    public class Satellite_Death_State : EnemyState {
        [SerializeField]
        private ParticleSystem bigExplosion;

        [SerializeField]
        private float rotationSpeed = 10;
        public override void SetBehaviour() {
            if(!activeState) {
                return;
            }
            
            Rigidbody rb = enemy.GetComponent<Rigidbody>();
            rb.useGravity = true;
            rb.isKinematic = false;
        
            foreach(Enemy_Death_Part delimb in enemy.GetComponentsInChildren<Enemy_Death_Part>()) {
                delimb.DoDeath(enemy.transform.position);
            }

            // Simulate with its default restart rewinds the system, so Play starts the burst from
            // the beginning.
            bigExplosion.Simulate(0.0005f, true);
            bigExplosion.Play();

            Level_Controller.ShakeCam(.5f, bigExplosion.transform.position, 0.75f);

            Orbit orbit = enemy.GetComponent<Orbit>();
            orbit.enabled = false;

        }

        public override void UpdateBehaviour() {
            enemy.transform.Rotate(transform.up, rotationSpeed * Time.deltaTime); 

            // The factor is applied per frame: from scale 1 the x scale falls below 0.25 on the
            // 14th frame (0.9^14 ≈ 0.23).
            enemy.transform.localScale *= 0.9f;
            
            if(enemy.transform.localScale.x < 0.25f) {
                Destroy(enemy.gameObject);
            }
        }
    }
}
