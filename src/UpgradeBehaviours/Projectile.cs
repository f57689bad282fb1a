using UnityEngine;

namespace UpgradeBehaviours
{
	/// <summary>
	/// Homing missile: flies forward at speed, turns toward Target at up to turnRate degrees a
	/// second, and explodes on reaching it or the first thing of hitLayers it touches (or when
	/// lifeTime runs out), hurting the enemies around it.
	/// </summary>
	public class Projectile : MonoBehaviour
	{
		public float speed = 15f;
		public float turnRate = 180f;
		public float lifeTime = 5f;
		public float hitRadius = 0.3f;
		public LayerMask hitLayers;

		public int damage = 2;
		public float explosionSize = 1.5f;
		public CombatSystem.Hit_Strength strength = CombatSystem.Hit_Strength.MEDIUM;
		public CombatSystem.Damage_Type type = CombatSystem.Damage_Type.PHYSICAL;
		public float shake = 0.2f;
		public ParticleSystem explosionParticles;

		private float timeFlying;

		/// <summary>
		/// What the missile homes in on; when it is gone the missile flies straight.
		/// </summary>
		public Collider Target { get; set; }

		void Update()
		{
			bool reached = false;
			if (Target)
			{
				Vector3 toTarget = Target.bounds.center - transform.position;
				// Within a frame's flight of the target's centre counts as reaching it.
				reached = toTarget.magnitude <= hitRadius + speed * Time.deltaTime;
				if (toTarget != Vector3.zero)
				{
					transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(toTarget, transform.up), turnRate * Time.deltaTime);
				}
			}
			transform.position += transform.forward * speed * Time.deltaTime;
			timeFlying += Time.deltaTime;

			if (reached || timeFlying > lifeTime || Physics.CheckSphere(transform.position, hitRadius, hitLayers))
			{
				Explode();
			}
		}

		private void Explode()
		{
			CombatSystem.DoExplosion(transform.position, explosionSize, damage, strength, type, hitLayers, shake, false);
			if (explosionParticles)
			{
				// Detached so the blast outlives the missile.
				explosionParticles.transform.parent = null;
				explosionParticles.transform.position = transform.position;
				explosionParticles.Play();
			}
			Destroy(gameObject);
		}
	}
}
