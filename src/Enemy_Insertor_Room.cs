/*
 * Holds an enemy at an insertor point, plays its entrance effects and then releases it into the
 * room. Spawn stores a deactivated enemy and draws a random delay, and FixedUpdate calls
 * InstantiateEnemy once that delay has passed. InstantiateEnemy attaches the enemy to
 * enemyPosition, starts the animation and sound, reactivates it and sets spawning. While spawning
 * is set, FixedUpdate pins the enemy in place and drives the light, then releases it. Release
 * happens after timeToRelease, at once when that is not positive, or when the enemy leaves its
 * SPAWN state. On release the enemy is reparented to the enclosing room.
 */
using System;
using UnityEngine;
using QuavoVio.Extensions;

public class Enemy_Insertor_Room : MonoBehaviour {

	public bool allowsAir;
	public bool allowsGround;
	public bool allowsSpecial;
    public bool spawns = true;
    public GameObject instertorGeometry;
    public GameObject noInsertorGeometry;
	public Transform enemyPosition;
	public float timeToRelease;
    public float animationSpeed = 1f;
    public float offset = 1f;
    public Animation animation;
    public Light light;
    public AnimationCurve lightCurve;
    /// <summary>
    /// Set by InstantiateEnemy and cleared on release; it gates the release checks and the light.
    /// </summary>
    protected bool spawning;
	/// <summary>
	/// Shared clock, reset by Spawn and again by InstantiateEnemy, so timeToRelease counts from the
	/// moment the enemy appears.
	/// </summary>
	protected float timer;

    protected Enemy_CharacterController enemySpawning;
    private AudioSource source;
    /// <summary>
    /// Negative until the first play, then it holds the clip's own volume, so repeated spawns do
    /// not compound the scaling by BaseSoundVolume.
    /// </summary>
    private float originalsourcevolume = -1f;

    protected GameObject toInstantiate;
    protected bool instantiating;
    protected float timeToInstantiate;
    /// <summary>
    /// With the default zero range the delay is 0, so the enemy appears on the first FixedUpdate
    /// after Spawn.
    /// </summary>
    public Vector2 instantiateThresholds = Vector2.zero;

    /// <summary>
    /// Keeps the insertor geometry, drops the plain one, and applies animationSpeed to every clip.
    /// </summary>
    public void SetSpawner() {
        if (noInsertorGeometry){
            Destroy(noInsertorGeometry);
        }
        spawns = true;

        if (animation) {
            foreach(AnimationState state in animation) {
                state.speed = animationSpeed;
            }
        }
    }

    public void SetNoSpawner() {
        if (instertorGeometry)
        {
            Destroy(instertorGeometry);
        }
        spawns = false;
    }

    public void Spawn(GameObject enemy) {
        this.instantiating = true;
        this.timer = 0;
        // The delay is drawn from the x and y of instantiateThresholds as the min and max.
        this.timeToInstantiate = UnityEngine.Random.Range(this.instantiateThresholds.x, this.instantiateThresholds.y);
        this.toInstantiate = enemy;
        // The enemy stays hidden during the delay and is reactivated inside InstantiateEnemy.
        enemy.SetActive(false);
    }

    protected virtual void InstantiateEnemy() {
        if (toInstantiate) {
            this.instantiating = false;
            this.enemySpawning = toInstantiate.GetComponent<Enemy_CharacterController>();
            this.enemySpawning.SetSpawn();
            this.enemySpawning.transform.parent = this.enemyPosition;

            var capCollider = this.enemySpawning.CapCollider;
            // Places the enemy below and in front of the point. For example, height 2, radius 0.5
            // and offset 1 give (0, -2, 0.5).
            var localPos = offset * (-Vector3.up * capCollider.height + Vector3.forward * capCollider.radius);
            if (localPos.x == float.NaN || localPos.y == float.NaN || localPos.z == float.NaN) {
                Debug.Break();
            }
            this.enemySpawning.transform.localPosition = localPos;
            this.enemySpawning.currentState.currentNormal = Vector3.up;
            this.spawning = true;
            this.timer = 0f;
            if (this.animation) {
                this.animation.Rewind();
                this.animation.Play();
            }
            if (this.source) {
                if (this.originalsourcevolume < 0) {
                    this.originalsourcevolume = this.source.volume;
                }
                // Volume is the stored original times the global base volume read at play time.
                this.source.volume = MainAudioController.BaseSoundVolume * this.originalsourcevolume;
                this.source.Play();
            }

			this.enemySpawning.gameObject.SetActive(true);
			foreach (ParticleSystem particle in this.enemySpawning.currentState.particles) {
				particle.Play();
			}
		}
		else {
            Debug.Log("WARNING: DEAD ENEMY TRYING TO SPAWN");
        }
	}

    void FixedUpdate() {
        // Inside FixedUpdate this advances by the fixed timestep.
        this.timer += Time.deltaTime;

        if (this.instantiating && this.timer > this.timeToInstantiate) {
            this.InstantiateEnemy();
        }

        if (this.spawning) {
            if (this.timeToRelease > 0f && this.timer > this.timeToRelease) {
                this.spawning = false;
                this.enemySpawning.SetFall();
                this.enemySpawning.currentState.moveDir = this.enemyPosition.forward;
                this.EndSpawningEnemy();

                SetEnemyParent(this.enemySpawning);
				this.enemySpawning = null;
			}
			else if (this.timeToRelease <= 0f || this.enemySpawning.currentState.type != EnemyState.StateType.SPAWN) {
				this.spawning = false;
				this.enemySpawning.currentState.moveDir = this.enemyPosition.forward;
                this.EndSpawningEnemy();

                SetEnemyParent(this.enemySpawning);
                this.enemySpawning = null;
			}
            else {
                // toInstantiate is never cleared after instantiation, so each tick re-applies the
                // same offset and keeps the enemy fixed while it is held.
                if (this.toInstantiate != null) {
                    var localPos = offset * (-Vector3.up * toInstantiate.GetComponent<CapsuleCollider>().height + Vector3.forward * toInstantiate.GetComponent<CapsuleCollider>().radius);
                    if (localPos.x == float.NaN || localPos.y == float.NaN || localPos.z == float.NaN)
                    {
                        Debug.Break();
                    }
                    this.toInstantiate.transform.localPosition = localPos;
                    this.UpdateSpawningEnemy();
                }
            }

            if (this.animation && this.light) {
                var norm = 0f;
                // Only the last state's normalized time is kept, and it drives the light curve.
                foreach (AnimationState state in this.animation) {
                    norm = state.normalizedTime;
                }
                // The light follows lightCurve until the animation completes one pass, and is then
                // switched off.
                if (norm < 1) {                
                    this.light.enabled = true;
                    this.light.intensity = this.lightCurve.Evaluate(norm);
                }
                else {
                    this.light.enabled = false;
                }
            }
        }
        else if (this.light) {
            this.light.enabled = false;
        }
	}

    /// <summary>
    /// Called each held tick; subclasses can add per-tick behaviour here.
    /// </summary>
    protected virtual void UpdateSpawningEnemy() {

    }

    /// <summary>
    /// Called once on release, before the enemy is reparented.
    /// </summary>
    protected virtual void EndSpawningEnemy() {
        
    }

    /// <summary>
    /// Prefers the nearest Room_Controller ancestor, then the insertor's own parent, then the scene
    /// root, warning in the last two cases.
    /// </summary>
    void SetEnemyParent(Enemy_CharacterController enemy) {
        Room_Controller parentRoom = this.GetComponentInAncestor<Room_Controller>();
        if (parentRoom != null)
        {
           enemy.transform.parent = parentRoom.transform;
        }
        else if (transform.parent != null) {
            Debug.LogWarning("Spawning from an insertor with no room as parent", this.gameObject);
			enemy.transform.parent = this.transform.parent;
        }
        else
        {
            Debug.LogWarning("Spawning from an insertor with no parent!", this.gameObject);
            enemy.transform.parent = null;
        }
    }

    void Start() {
        this.source = GetComponent<AudioSource>();
    }
}
