/*
 * Charges and fires the turret while its enemy lives. Charging starts only if the turret points
 * within 5 degrees of a spot one up-unit above the target, the timer has drained to zero, the
 * enemy is on camera, nothing on shotBlockingLayers lies between and Combat_Director allows an
 * attack. The timer then rises at speedFactor per second; once past chargeTime, Shoot fires one
 * pooled shot per muzzle along the turret's forward.
 */
using UnityEngine;
using Pool;

public class Lifter_TurretShoot : MonoBehaviour {

	public Transform target;
	public EnemyPart part;
	public GameObject shot;
	public ParticleSystem chargeParticles;
	public ParticleSystem shootParticles;
	public LayerMask shotBlockingLayers;
	public float chargeTime=1;
	public float unChargeFactor=10;
	public float shotSpeed=15;
	private float chargeTimer;
	private bool charging=false;

	[SerializeField]
	private ObjectPool shotsPool;
	[SerializeField]
	private Transform[] muzzles;

	void Start()
	{
		
	}

	void FixedUpdate () {
		if(part.enemy&&part.enemy.currentHealth>0)
		{
			target=Level_Controller.targetPos;
			if(Vector3.Angle(target.position+target.up-transform.position, transform.forward)<5)
			{
				
				if(chargeTimer<=0)
				{
					if(part.enemy.isInCamera())
					{
						if(!Physics.Linecast(chargeParticles.transform.position,target.position+target.up,shotBlockingLayers))
						{
							if(Combat_Director.CanBeginAttack())
							{
								Combat_Director.AttackBegan(chargeTime+0.5f);
								charging=true;
								chargeParticles.Simulate(0.0005f,true);
								chargeParticles.Play();

							}
						}
					}
				}
			} 
			if(!charging)
			{
				// Draining runs unChargeFactor times slower than charging, so it works as a
				// cooldown: with chargeTime 1, factor 10 and speedFactor 1, a full timer needs
				// about 10 seconds to reach zero again.
				chargeTimer-=Time.deltaTime*part.enemy.speedFactor/unChargeFactor;
				if(chargeTimer<0)
				{
					chargeTimer=0;
				}
			}else
			{
				chargeTimer+=Time.deltaTime*part.enemy.speedFactor;
				if(chargeTimer>chargeTime)
				{
					shootParticles.Simulate(0.0005f,true);
					shootParticles.Play();
					charging=false;
					Shoot();
				}
			}
		}
		
	}

	public virtual void Shoot()
	{
		for(int i=0;i<muzzles.Length;i++)
		{
			Transform muzzle=muzzles[i];
			PooledObject obj= shotsPool.Provide(muzzle.position,muzzle.rotation);
			obj.gameObject.SetActive(true);
			obj.GetComponent<Rigidbody>().velocity=transform.forward*shotSpeed;
		}
	}
}
