/*
 * A downward-pointing laser. FixedUpdate raycasts along -up against layersColl and damages any
 * Player_CharacterController it hits. Update raycasts against layers to find the beam end and
 * spawns impact particles there every particleTime seconds. It also fades the LineRenderer's width
 * and colour in or out over targetTime seconds.
 */
using UnityEngine;

public class Laser_Battery : MonoBehaviour {

	public Transform laser;
	public LayerMask layers;
	public LayerMask layersColl;
	
	public int laserDamage = 1;
	bool isFiring = true;
	float foundPosition;
	bool targetFound;
	float currentTargetingTime;
	float targetTime = 1f;
	
	LineRenderer laserLine;
	
	float setWidth = 0.5f;
	Vector3 pointPosition = Vector3.zero;
	float particleTimer;
	float particleTime = 0.1f;

	public CombatSystem.Hit_Strength laserStrength;
	public CombatSystem.Damage_Type laserType;

	void Start () {
		laserLine = laser.GetComponent<LineRenderer>();
		foundPosition = 0;
		pointPosition = transform.position;

	}

	void FixedUpdate(){
		RaycastHit rch;
		// The ray starts one unit below the transform along -up and reaches up to 100 units.
		if(Physics.Raycast(transform.position-transform.up,-transform.up,out rch,100,layersColl)){
			if(rch.collider.gameObject.GetComponent<Player_CharacterController>()){
				CombatSystem.DoPlayerDamage(rch.collider.gameObject.GetComponent<Player_CharacterController>(),laserDamage,laserStrength,laserType,rch.point,true);
			}
		}
	}
	// Update is called once per frame
	void Update () {
		if(isFiring){
			RaycastHit rch;
			if(Physics.Raycast(transform.position-transform.up,-transform.up,out rch,100,layers)){
				foundPosition = rch.distance;
				targetFound = true;


				particleTimer += Time.deltaTime;

				if(particleTimer > particleTime){
					particleTimer = 0;
					// Each child particle system is cloned at the hit point, oriented by the
					// surface normal, unparented and set not to loop.
					foreach(ParticleSystem p in GetComponentsInChildren<ParticleSystem>()){
						GameObject go = GameObject.Instantiate(p.gameObject,rch.point,Quaternion.LookRotation(rch.normal,transform.right)) as GameObject;

						go.transform.parent = null;
						go.GetComponent<ParticleSystem>().Simulate(0.0005f,true);
						go.GetComponent<ParticleSystem>().Play();

						go.GetComponent<ParticleSystem>().loop = false;
					}
				}
			}else{
				targetFound = false;
			}
			if(targetFound){
				currentTargetingTime += Time.deltaTime;
				// currentTargetingTime rises while the ray hits and falls otherwise, clamped to 0
				// to targetTime. Fading in or out therefore takes about 1 second.
				if(currentTargetingTime > targetTime){
					currentTargetingTime = targetTime;
				}
			}else{
				
				currentTargetingTime -= Time.deltaTime;
				if(currentTargetingTime < 0){
					currentTargetingTime = 0;
				}
			}
		}else{
			foundPosition = 0;

			currentTargetingTime -= Time.deltaTime;
			if(currentTargetingTime < 0){
				currentTargetingTime = 0;
			}
		}

		float parameter = currentTargetingTime/targetTime;
		// The end point moves 10% of the way to its target each frame, which smooths jumps. The
		// extra -up matches the one-unit offset of the ray start.
		pointPosition = Vector3.Lerp(pointPosition,transform.position - transform.up * foundPosition - transform.up,0.1f);
		laserLine.SetPosition(0,transform.position - transform.up * transform.localScale.y);
		laserLine.SetPosition(1,pointPosition);
		// At parameter 1 the width is 0.5 * 1.5 = 0.75; at 0.5 it is 0.375.
		laserLine.SetWidth(parameter * setWidth * 1.5f,parameter * setWidth* 1.5f);
		Color c = Color.red;
		c = Color.Lerp(Color.white,c,parameter);
		laserLine.SetColors(Color.white,c);
	}
}
