/*
 * A laser-aimed shoulder cannon. Aim starts tracking and UnAim stops it and hides the laser. While
 * aiming, each physics step turns the object so its backward axis points at the target's mid-body,
 * turning at most aimingSpeed degrees, and draws the laser that way. Once the ray hits the player,
 * a shot timer starts and keeps running even if the player leaves the line. After shootime, Shoot
 * fires one pooled shot per muzzle, hasShot is set and aiming stops. When not aiming, the laser
 * uses offColor and the shoulder turns back to its starting local rotation.
 */
using UnityEngine;

public class BigGrunt_ShoulderPointer : MonoBehaviour {

	[HideInInspector]
	public bool hasShot = false;
	//raycast distance
	public float laserDistance = 15f;
	
	public float shootime = 0.45f;
	public float speed = 15f;
	
	//starting location of the shoulder
	Quaternion originalRotation;
	
	//target aiming
	public bool aiming = false;
	public LineRenderer laserline;
	public Color offColor;
	public Color onColor;
	public LayerMask laserLayers;
	public float aimingSpeed;
	
	//shooting
	bool shooting;
	float shootimer;
	public Gradient shootcolors;

	[SerializeField]
	private Pool.ObjectPool shotsPool;
	[SerializeField]
	private Transform[] muzzles;

	void Start ()
	{
		originalRotation = transform.localRotation;
	}
	
	void FixedUpdate ()
	{
		if (aiming) {
		
			RaycastHit hit;
			
			Vector3 dirToTarget = Level_Controller.targetPos.position + Level_Controller.targetPos.up/2 - transform.position;
			
			
			// Looks along -dirToTarget, so -forward points at the target; the laser, ray and shots
			// all use -forward.
			Quaternion newRotation = Quaternion.LookRotation (-dirToTarget, Vector3.up);
			
			transform.rotation = Quaternion.RotateTowards (transform.rotation, newRotation, aimingSpeed);
			
			laserline.SetPosition (0, transform.position);
			laserline.SetPosition (1, transform.position - transform.forward * laserDistance);
			
			
			// The ray starts one unit out along the aim direction. Once shooting is set, the
			// raycast no longer matters and the countdown continues.
			if ((Physics.Raycast (transform.position - transform.forward, - transform.forward, out hit, laserDistance, laserLayers) && hit.collider.gameObject.GetComponent<Player_CharacterController>()) || shooting) {
				shootimer += Time.deltaTime;
				shooting = true;
				// The colour follows the gradient over shootimer/shootime, e.g. 0.225 s into 0.45
				// s samples the gradient midpoint.
				laserline.SetColors (shootcolors.Evaluate (shootimer / shootime), shootcolors.Evaluate (shootimer / shootime));
				if (shootimer > shootime && !hasShot) {
					hasShot = true;
					Shoot ();
						aiming = false;	

				}
			} else {
				laserline.SetColors (onColor, onColor);
			}
		}else{
			laserline.SetColors (offColor, offColor);
			
			laserline.SetPosition (0, transform.position);
			laserline.SetPosition (1, transform.position - transform.forward * laserDistance);
			
			
			// Returns to the rotation stored in Start at no more than aimingSpeed degrees per
			// physics step.
			transform.localRotation = Quaternion.RotateTowards (transform.localRotation, originalRotation, aimingSpeed);
		}
	}
	
	public void Aim ()
	{
		aiming = true;
		hasShot = false;
		shootimer = 0;
		shooting = false;
		laserline.enabled = true;
	}
	
	public void UnAim ()
	{
		aiming = false;
		hasShot = false;
		shootimer = 0;
		shooting = false;
		laserline.enabled = false;
		
	}

	public virtual void Shoot(){
		
		foreach (Transform go in muzzles) {
			Pool.PooledObject pooledObject = shotsPool.Provide (go.position, go.rotation);
			pooledObject.gameObject.SetActive (true);
			// Every muzzle's shot gets the same velocity along -forward, whatever the muzzle's own
			// orientation.
			pooledObject.GetComponent<Rigidbody>().velocity = -transform.forward * speed ;
			
		}
		
	}

}
