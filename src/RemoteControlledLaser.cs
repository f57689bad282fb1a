/*
 * A laser that fires only between Activate and Deactivate, optionally aiming at a target
 * Transform. Update calls DoUpdate, which aims, raycasts up to 100 units against impactLayers to
 * place the beam end, impact particles and laserLength, and refreshes width and colours every
 * laserPeriod. CheckLaser casts along laserLength against damageLayers from FixedUpdate, Update or
 * both, as checksLaserOnFixed and preciseLaser select. Players are damaged on every check, and
 * enemies other than enemyToIgnore at most once per enemyImpactTime.
 */
using System.Collections.Generic;
using UnityEngine;
using GameFlow.Unlocks;

public class RemoteControlledLaser : ActivableBehaviour {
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
	protected Transform target;


	public CombatSystem.Hit_Strength laserStrength;
	public CombatSystem.Damage_Type laserType;
	bool activated;

	public Enemy_CharacterController enemyToIgnore;

	AudioSource source;
	float originalsourcevolume = -1;

	public ParticleSystem particles;

	bool wasFiring;

	public override void Activate (GameObject newTarget = null){
		// The AudioSource's own volume is saved on the first play, so each later play scales from
		// it by MainAudioController.BaseSoundVolume instead of compounding.
		source= GetComponent<AudioSource>();
		if(source && !source.isPlaying){
			if(originalsourcevolume < 0){
				originalsourcevolume = source.volume;
			}
			source.volume = MainAudioController.BaseSoundVolume * originalsourcevolume;
			source.Play();
		}
		activated = true;
		// An existing target is kept; a new one is taken only when there is none.
		if(newTarget != null && !HasTarget){
			target = newTarget.transform;
		}
	}
	public override void Deactivate (GameObject currentTarget = null){
		activated = false;
		if(source){
			source.Stop();
		}
		// The target is cleared only when the caller names the current target. The laser itself
		// switches off on any Deactivate.
		if(currentTarget != null && HasTarget && target == currentTarget.transform){
			target = null;
		}
	}
	protected bool HasTarget{
		get{
			return target != null;
		}
	}

	float laserRefreshTime;
	/// <summary>
	/// Time of the last damaging hit for each enemy, used to space out enemy damage.
	/// </summary>
	Dictionary<Enemy_CharacterController,float> enemiesLastHit = new Dictionary<Enemy_CharacterController, float>();
	public float enemyImpactTime = 2;
	private float lastEnemyHitsCleanup;

	void FixedUpdate () {
		if(ChecksLaserOnFixedUpdate) {
			CheckLaser();
		}
	}

	private void CheckLaser() {
		// laserLength is 0 until an activated DoUpdate has cast. It is set back to 0 on the first
		// inactive update, so a check needs a beam that has been drawn.
		if(activated && laserLength > 0) {
			Debug.DrawLine(transform.position, transform.position + transform.forward * laserLength, Color.magenta);
			RaycastHit rch;
			if(Physics.Raycast(transform.position, transform.forward, out rch, laserLength, damageLayers)) {
				Player_CharacterController playerController = rch.collider.gameObject.GetComponent<Player_CharacterController>();
				if(playerController != null) {
					CombatSystem.DoPlayerDamage(playerController, laserDamage, laserStrength, laserType, rch.point, true);
				} else {
					Enemy_CharacterController enemyController = CombatSystem.GetEnemyController(rch.collider);
					if(enemyController != null && enemyController != enemyToIgnore) {
						bool hasToTakeDamage = false;
						if(!enemiesLastHit.ContainsKey(enemyController)) {
							enemiesLastHit.Add(enemyController, Time.time);
							hasToTakeDamage = true;
						} else {
							float lastHit = enemiesLastHit[enemyController];
							if(Time.time - lastHit > enemyImpactTime) {
								enemiesLastHit[enemyController] = Time.time;
								hasToTakeDamage = true;
							}
						}
						if(hasToTakeDamage) {
							Vector3 forceVector = (rch.point - transform.position).normalized;
							// Aliveness is read before and after the damage to tell whether this
							// hit killed the enemy. When enemyToIgnore is set, such kills count
							// toward the ENEMIES_FRIENDLY_KILLED unlock.
							bool aliveBefore = enemyController.IsAlive;
							CombatSystem.DoEnemyDamageWithoutPause(enemyController, laserDamage, laserStrength, laserType, forceVector, rch.point);
							if(aliveBefore && enemyToIgnore != null && !enemyController.IsAlive) {
								Unlock_System.IncrementUnlock("ENEMIES_FRIENDLY_KILLED",true);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// With both flags set, CheckLaser runs in both loops, so a player can be damaged in Update and
	/// in FixedUpdate.
	/// </summary>
	public bool ChecksLaserOnUpdate {
		get {
			if(preciseLaser) {
				return true;
			} else {
				return false;
			}
		}
	}
	public bool ChecksLaserOnFixedUpdate {
		get {
			if(checksLaserOnFixed) {
				return true;
			} else {
				return false;
			}
		}
	}

	public bool preciseLaser;

	public bool checksLaserOnFixed = true;
	public bool lookAtTarget = true;
	float laserLength;
	void Update () {
		DoUpdate();
		// The same pruning as for the hit times: every enemyImpactTime * 5 seconds, entries older
		// than enemyImpactTime are removed.
		if(Time.time > lastEnemyHitsCleanup + enemyImpactTime * 5) {
			lastEnemyHitsCleanup = Time.time;
			HashSet<Enemy_CharacterController> enemiesToRemove = new HashSet<Enemy_CharacterController>();
			foreach(KeyValuePair<Enemy_CharacterController,float> kvp in enemiesLastHit) {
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
		if(!activated){
			// wasFiring makes the line collapse to a point, and laserLength reset to 0, only once
			// per deactivation.
			if(wasFiring){
				wasFiring = false;
				laser.SetPosition(0,transform.position);
				laser.SetPosition(1,transform.position);
				laserLength = 0;
			}
			if(particles && particles.isPlaying){
				particles.Stop();
			}
		}else{
			if(!wasFiring){
				wasFiring = true;
			}
			// With lookAtTarget on, the laser turns to the target before the ray is cast, so the
			// beam and damage follow it.
			if(lookAtTarget) {
				transform.LookAt(target);
			}



			RaycastHit rch;
			Vector3 position;
			

			// On a hit, the impact particles move to the hit point and start. On a miss, the beam
			// runs the full 100 units and the particles stop.
			if(Physics.Raycast(transform.position,transform.forward,out rch,100,impactLayers)){
				if(particles != null){
					particles.transform.position = rch.point;
					if(!particles.isPlaying){
						particles.Play();
					}
				}
				position = rch.point;
				laserLength = rch.distance;
			}else{
				position = transform.position + transform.forward * 100;
				laserLength = 100;
				if(particles && particles.isPlaying){
					particles.Stop();
				}
			}
			
			laser.SetPosition(0,transform.position);
			laser.SetPosition(1,position);
			
			if(laserRefreshTime < Time.time){
				laserRefreshTime = Time.time + laserPeriod;
				float rand = UnityEngine.Random.value;
				float time = randomDistribution.Evaluate(rand);
				float width = Mathf.Lerp(minWidth,maxWidth,time);
				
				laser.SetWidth(width,width);
				
				if(rand < 0.5f){
					laser.SetColors(Color.Lerp(startColor,endColor,time),Color.Lerp(endColor,startColor,time));
				}else {
					
					laser.SetColors(Color.Lerp(endColor,startColor,time),Color.Lerp(startColor,endColor,time));
				}
			}
		}

		// The precise check runs after DoUpdate, so it uses this frame's aim and laserLength.
		if(ChecksLaserOnUpdate) {
			CheckLaser();
		}
	}
}
