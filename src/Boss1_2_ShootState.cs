/*
 * While this attack runs, both cannon pointers aim and two timers fire pooled shots from the left
 * and right muzzles every shotTime. It ends early once the target is nearer than the scaled
 * minimum distance.
 */
using UnityEngine;

public class Boss1_2_ShootState : Boss1_2_AttackState
{
	public float shotTime = 2;
	private float lTimer;
	public GameObject shotL;
	public Boss1_2_CannonPointer shotLPosition;
	private float rTimer;
	public GameObject shotR;
	public Boss1_2_CannonPointer shotRPosition;
	public float shotSpeed = 15;
	
	[SerializeField] private Pool.ObjectPool shotsPool;
	
	[SerializeField] private Transform[] muzzles;
	
	
	public override void SetAdvancedState ()
	{
		// The left timer starts half a period ahead to stagger the cannons, while rTimer keeps its
		// leftover value from earlier runs.
		lTimer = shotTime/2;
		shotLPosition.aiming = true;
		shotRPosition.aiming = true;
	}
	
	public override void EndAdvanceState ()
	{
		shotLPosition.aiming = false;
		shotRPosition.aiming = false;
	}
	
	public override void UpdateMovement ()
	{
		if (Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position) < attackDistanceMin*enemy.transform.localScale.x)
		{
			SetNextState();
		}
		
		lTimer+=Time.deltaTime * enemy.speedFactor;
		rTimer+=Time.deltaTime * enemy.speedFactor;
		
		if (lTimer>shotTime)
		{
			// Subtracting rather than zeroing keeps the overshoot, so the rate stays steady across
			// uneven frames.
			lTimer-=shotTime;
			Shoot(0);
		}
		
		if(rTimer>shotTime)
		{
			rTimer-=shotTime;
			Shoot (1);
		}
	}
	
	protected override void UpdateDrawRotation ()
	{
		Vector3 newDir = enemy.transform.forward;
		moveDir = newDir;
		Vector3 newUp = enemy.transform.up;
		upDir = newUp;
		enemy.transform.localRotation = Quaternion.identity;
	}
	
	public virtual void Shoot(int i)
	{
		Transform muzzle = muzzles[i];
		// Shots appear 2 units ahead of the muzzle. LookAt faces them at the target, but their
		// velocity follows the muzzle's forward.
		Pool.PooledObject shot = shotsPool.Provide(muzzle.position + muzzle.forward*2, muzzle.rotation);
		shot.transform.LookAt(Level_Controller.targetPos.position);
		shot.gameObject.SetActive(true);
		shot.GetComponent<Rigidbody>().velocity = muzzle.transform.forward * shotSpeed;
	}
}
