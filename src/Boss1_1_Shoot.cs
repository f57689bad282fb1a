/*
 * A shooting state that fires once each time it is entered. SetAdvancedState takes its next state
 * from the sibling Boss1_1_ShootPrepare chain and clears has_shot. The first UpdateBehaviour after
 * that fires one pooled shot from each muzzle at a point one unit above the target.
 */
using UnityEngine;

public class Boss1_1_Shoot : Enemy_AdvancedState {

	public GameObject shot;
	public Transform shotPosition;
	bool has_shot;
	[SerializeField]
	private Pool.ObjectPool shotsPool;
	[SerializeField]
	private Transform[] muzzles;

	public float shotSpeed = 15.0f;

	public override void SetAdvancedState(){
		// GetNextState advances the prepare state's index, so each shoot state in the chain pulls
		// the following one.
		nextState = GetComponent<Boss1_1_ShootPrepare>().GetNextState();
		has_shot = false;
	}

	public override void UpdateBehaviour ()
	{
		base.UpdateBehaviour ();
		if(!has_shot){
			has_shot = true;
			Shoot();
		}
	}

	public virtual void Shoot(){
		for(int i = 0; i < muzzles.Length; i++){
			Transform muzzle = muzzles[i];
			Quaternion shotRotation = Quaternion.LookRotation(Level_Controller.targetPos.position + Vector3.up - muzzle.transform.position,Vector3.Cross(Level_Controller.targetPos.position-muzzle.transform.position, muzzle.transform.right)); 
			
			// This second rotation replaces the first one, and it aims from the muzzle's
			// position.
			Vector3 direction = Level_Controller.targetPos.position + Vector3.up - muzzle.transform.position;
			// The up vector is built from the shot prefab's right axis, not the muzzle's.
			shotRotation = Quaternion.LookRotation(direction,Vector3.Cross(direction, shot.transform.right));
			// The muzzle is turned so the pooled shot's spawn rotation and velocity both use the
			// aimed forward.
			muzzle.transform.rotation = shotRotation;
			
			Pool.PooledObject shotInstance = shotsPool.Provide(muzzle.position, muzzle.rotation);
			shotInstance.gameObject.SetActive(true);
			shotInstance.GetComponent<Rigidbody>().velocity = muzzle.forward * shotSpeed;
		}
	}
}
