/*
 * An always-on laser. Update calls DoUpdate, which raycasts up to 100 units against impactLayers
 * to set the beam end and laserLength, and changes width and colour order every laserPeriod
 * seconds. FixedUpdate casts up to laserLength against damageLayers. It damages a player on every
 * physics step, but an enemy at most once per enemyImpactTime seconds. Update also prunes the
 * per-enemy hit times from time to time.
 */
using System.Collections.Generic;
using UnityEngine;

public class PermanentLaser : MonoBehaviour {
	public LineRenderer laser;
	public LayerMask impactLayers;
	public LayerMask damageLayers;
	
	public int laserDamage = 1;
	public float minWidth = 0.3f;
	public float maxWidth = 0.5f;
	public Color startColor = Color.red;
	public Color endColor = Color.white;
	public AnimationCurve randomDistribution = new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
	public float laserPeriod = 0.2f;
	

	public CombatSystem.Hit_Strength laserStrength;
	public CombatSystem.Damage_Type laserType;
	float laserRefreshTime;
	Dictionary<Enemy_CharacterController,float> enemiesLastHit = new Dictionary<Enemy_CharacterController, float>();
	public float enemyImpactTime = 2;
	private float lastEnemyHitsCleanup;

	void FixedUpdate(){
		// laserLength comes from the last DoUpdate. It stays 0 until the first Update, so no
		// damage is dealt before then.
		if(laserLength > 0){
			RaycastHit rch;
			if(Physics.Raycast(transform.position,transform.forward ,out rch,laserLength,damageLayers)){
				Player_CharacterController playerController = rch.collider.gameObject.GetComponent<Player_CharacterController>();
				if(playerController != null){
					CombatSystem.DoPlayerDamage(playerController,laserDamage,laserStrength,laserType,rch.point,true);
				}else {
					Enemy_CharacterController enemyController = CombatSystem.GetEnemyController(rch.collider);
					if(enemyController != null) {
						bool hasToTakeDamage = false;
						if(!enemiesLastHit.ContainsKey(enemyController)) {
							enemiesLastHit.Add(enemyController, Time.time);
							hasToTakeDamage = true;
						}else {
							float lastHit = enemiesLastHit[enemyController];
							// With enemyImpactTime 2, an enemy hit at time 10 can take damage
							// again only after 12.
							if(Time.time - lastHit > enemyImpactTime) {
								enemiesLastHit[enemyController] = Time.time;
								hasToTakeDamage = true;
							}
						}
						if(hasToTakeDamage) {
							Vector3 forceVector = (rch.point - transform.position).normalized;
							CombatSystem.DoEnemyDamageWithoutPause(enemyController, laserDamage, laserStrength, laserType,forceVector,rch.point);
						}
					}
				}
			}
		}
	}
	float laserLength;
	void Update () {
		DoUpdate();
		// Cleanup runs every enemyImpactTime * 5 seconds (10 by default). It drops entries older
		// than enemyImpactTime, which would no longer block damage anyway.
		if(Time.time > lastEnemyHitsCleanup + enemyImpactTime * 5) {
			lastEnemyHitsCleanup = Time.time;
			// Keys are collected first because a Dictionary cannot be changed while it is being
			// enumerated.
			HashSet<Enemy_CharacterController> enemiesToRemove = new HashSet<Enemy_CharacterController>();
			foreach(KeyValuePair<Enemy_CharacterController, float> kvp in enemiesLastHit) {
				if(kvp.Value + enemyImpactTime < Time.time) {
					enemiesToRemove.Add(kvp.Key);
				}
			}
			foreach(Enemy_CharacterController eToRemove in enemiesToRemove) {
				enemiesLastHit.Remove(eToRemove);
			}
		}
	}



	protected virtual void DoUpdate(){

		RaycastHit rch;
		Vector3 position;
		
		if(Physics.Raycast(transform.position,transform.forward,out rch,100,impactLayers)){
			position = rch.point;
			laserLength = rch.distance;
		}else{
			position = transform.position + transform.forward * 100;
			laserLength = 100;
		}

		
		laser.SetPosition(0,transform.position);
		laser.SetPosition(1,position);

		if(laserRefreshTime < Time.time){
			laserRefreshTime = Time.time + laserPeriod;
			float rand = UnityEngine.Random.value;
			// randomDistribution reshapes the uniform draw. The default linear curve leaves it as
			// it is, so the width is uniform between minWidth and maxWidth.
			float time = randomDistribution.Evaluate(rand);
			float width = Mathf.Lerp(minWidth,maxWidth,time);

			laser.SetWidth(width,width);

			// The same random draw decides which end gets which colour mix, so the gradient flips
			// direction at random.
			if(rand < 0.5f){
				laser.SetColors(Color.Lerp(startColor,endColor,time),Color.Lerp(endColor,startColor,time));
			}else {

				laser.SetColors(Color.Lerp(endColor,startColor,time),Color.Lerp(startColor,endColor,time));
			}
		}
	}
}
