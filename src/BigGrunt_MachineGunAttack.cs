/*
 * A twin-gun burst attack. SetAdvancedState rewinds both shot counters and initializes the bullet
 * pool. Each movement update spins both gun rotators and fires a gun when the next entry in its
 * schedule is below the elapsed fraction of duration. Each bullet starts along its muzzle's
 * forward, bends toward the target's mid-body by up to aim radians, and gets random spread.
 * EndAdvanceState stops the rotators.
 */
using UnityEngine;

public class BigGrunt_MachineGunAttack : Enemy_AdvancedState
{

	
	public Pool.ObjectPool bulletsPool;
	
	public Transform leftGun;
	public Transform rightgun;

	/// <summary>
	/// Fractions of duration (0–1) at which each gun fires, read in order by the counters below;
	/// each entry fires once per activation.
	/// </summary>
	public float[] leftShots;
	public float[] rightShots;

	private int leftCounter;
	private int rightCounter;

	public Rotator leftRotator;
	public Rotator rightRotator;

	public float shotVelocity = 15f;
	public float shotSpread = 3f;

	public float gunRotation = 25f;

	public float aim = 0.15f;


	public override void SetAdvancedState ()
	{
		leftCounter = 0;
		rightCounter = 0;
		bulletsPool.Initialize();
	}
	
	protected override  void SetTarget(){
		target = Level_Controller.targetPos;
		targetDir = target.position - transform.position;
		targetDir.Normalize ();
	}
	
	public override void UpdateMovement ()
	{
		base.UpdateMovement ();
		if (activeState) {
						leftRotator.Yrotation = gunRotation;
						rightRotator.Yrotation = gunRotation;
						// At most one shot per gun per update. For example, leftShots {0.1, 0.5}
						// with duration 2 fires after 0.2 s and again after 1 s; thresholds passed
						// together fire on consecutive updates.
						if (leftCounter < leftShots.Length && (leftShots [leftCounter] < (currentTimeInOperation / duration))) {
								leftCounter++;
								Pool.PooledObject obj = bulletsPool.Provide (leftGun.position, leftGun.rotation);
								// The counter has already advanced, so when Provide returns no
								// object that scheduled shot is skipped.
								if (obj != null) {
										Vector3 forwardV = obj.transform.forward;
										// Aims half of the target's up vector above its position,
										// roughly at mid-body.
										Vector3 targetV = Level_Controller.targetPos.position + Level_Controller.targetPos.up/2 - obj.transform.position;
										targetV.Normalize();
										// Turns at most aim radians (0.15 is about 8.6°) from the
										// muzzle direction, so a badly aimed gun still misses.
										forwardV = Vector3.RotateTowards(forwardV, targetV, aim, 1);
										// The spread vector has length up to shotSpread, so both
										// speed and direction vary from shot to shot.
										obj.GetComponent<Rigidbody>().velocity = (forwardV * shotVelocity + Random.insideUnitSphere*shotSpread);
										obj.gameObject.SetActive (true);
								}
						}

						if (rightCounter < rightShots.Length && (rightShots [rightCounter] < (currentTimeInOperation / duration))) {
								rightCounter++;
								Pool.PooledObject obj = bulletsPool.Provide (rightgun.position, rightgun.rotation);
								if (obj != null) {
										Vector3 forwardV = obj.transform.forward;
										Vector3 targetV = Level_Controller.targetPos.position + Level_Controller.targetPos.up/2 -  obj.transform.position;
										targetV.Normalize();
										forwardV = Vector3.RotateTowards(forwardV, targetV, aim, 1);


										obj.GetComponent<Rigidbody>().velocity = forwardV * shotVelocity + Random.insideUnitSphere*shotSpread;
										obj.gameObject.SetActive (true);
								}
						}
				}
	}

	public override void EndAdvanceState ()
	{
		leftRotator.Yrotation = 0;
		rightRotator.Yrotation = 0;
	}


}
