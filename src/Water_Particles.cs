/*
 * Runs a single water surface that follows the player in steps, eases its height toward the static
 * wantedY, scrolls its textures and emits splash particles for objects in its trigger. Objects
 * join trackedObjects on enter or stay and leave it on exit. Each physics step emits time
 * particles at a fixed interval and distance particles once a tracked rigidbody has moved far
 * enough, always at the water's height. The first instance becomes the shared one; later ones
 * disable themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Water_Particles : MonoBehaviour {

    /// <summary>
    /// Holds per-object emission state: when the last time-based burst happened, where the object
    /// was at the last distance-based burst, and the rigidbody driving the latter, which is null if
    /// the object has none.
    /// </summary>
    class TrackingInfo {
        public float LastTime { get; set; }
        public Vector3 LastPosition { get; set; }
        public Rigidbody Rigidbody { get; set; }
    }

    static private Water_Particles _instance;

    public ParticleSystem[] timeParticles;
    public ParticleSystem[] distanceParticles;

    public Pool.ParticlePool enterParticlesPool;

    private Dictionary<GameObject, TrackingInfo> trackedObjects;

    public Renderer plane;
    public float emmisionDistance = 0.1f;
    public float emmissionTime = 0.5f;
    /// <summary>
    /// wantedY is the target height and waterY is the eased height reached this step. Both are
    /// static, so other code can read or set them without a reference to the instance.
    /// </summary>
    public static float wantedY;
    public float yWaterSpeed = 0.1f;
    public float xWaterSpeed = 0.125f;

    private float ySpeed = 10;

    private float time;

    public static float waterY;

    public float movefactor = -2f;

    void Start() {
        // This runs before the instance check, so even a duplicate that then disables itself sets
        // the target height to its own y.
        wantedY = transform.position.y;

        if (_instance == null) {
            _instance = this;
            trackedObjects = new Dictionary<GameObject, TrackingInfo>();
            transform.parent = null;
            Vector3 localScale = plane.transform.localScale;
            localScale.z = 1;
            plane.transform.localScale = localScale;
            waterY = transform.position.y;
        } else if (_instance != this) {
            gameObject.SetActive(false);
        }
    }

    void OnDestroy() {
        if (_instance == this) {
            _instance = null;
            trackedObjects.Clear();
            trackedObjects = null;
        }
    }

    void FixedUpdate() {
        // The lerp factor is deltaTime times ySpeed, for example 0.02 × 10 = 0.2, so each step
        // closes a fifth of the remaining gap to wantedY.
        waterY = Mathf.Lerp(transform.position.y, wantedY, Time.deltaTime * ySpeed);
        transform.position = new Vector3(transform.position.x, waterY, transform.position.z);
        time += Time.deltaTime;

        // Rotation is pinned to identity so that the x and z steps below move along world axes.
        transform.rotation = Quaternion.identity;
        Vector3 distanceToPlayer = (Level_Controller.player != null) ? Level_Controller.player.transform.position - transform.position : Vector3.zero;
        distanceToPlayer.y = 0;
        // Moves in fixed steps of movefactor per axis, not by the full distance. Only the size of
        // movefactor is used, so the step always points toward the player.
        if (Mathf.Abs(distanceToPlayer.x) > Mathf.Abs(movefactor)) {
            // Example: with movefactor -2 and the player 5 units away on x, the water shifts 2
            // units toward the player each step until it is within 2.
            transform.position = transform.position + Vector3.right * Mathf.Sign(distanceToPlayer.x) * Mathf.Abs(movefactor);
        }
        if (Mathf.Abs(distanceToPlayer.z) > Mathf.Abs(movefactor)) {
            transform.position = transform.position + Vector3.forward * Mathf.Sign(distanceToPlayer.z) * Mathf.Abs(movefactor);
        }

        // The offsets grow with time. The main texture scrolls at xWaterSpeed and yWaterSpeed, and
        // the detail texture scrolls at half the vertical rate.
        plane.material.mainTextureOffset = new Vector2(time * xWaterSpeed, time * yWaterSpeed);
        plane.material.SetTextureOffset("_Detail", new Vector2(time * xWaterSpeed, time * (yWaterSpeed / 2)));

        // Destroyed objects are collected here and removed after the loop, because removing from a
        // Dictionary while enumerating it throws.
        List<GameObject> trash = new List<GameObject>();

        foreach (KeyValuePair<GameObject, TrackingInfo> keyVal in trackedObjects) {
            GameObject g = keyVal.Key;
            // This check should be unnecesary as we should have cleaned
            // previously if this was removed. Never depend on other scripts
            // being called first
            if (g) {
                // Update time
                if (time - keyVal.Value.LastTime > emmissionTime) {
                    UpdateParticleTime(g);
                }

                // Update particles on move
                if (keyVal.Value.Rigidbody != null && Vector3.Distance(keyVal.Value.LastPosition, g.transform.position) > emmisionDistance) {
                    UpdateParticlePosition(g, keyVal.Value.Rigidbody);
                }

            } else {
                trash.Add(g);
            }
        }

        foreach (GameObject g in trash) {
            trackedObjects.Remove(g);
        }
    }

    void UpdateParticleTime(GameObject g) {
        trackedObjects[g].LastTime = time;
        Vector3 position = new Vector3(g.transform.position.x, transform.position.y, g.transform.position.z);
        foreach (ParticleSystem p in timeParticles) {
            p.Emit(position, Vector3.up * p.startSpeed, p.startSize * UnityEngine.Random.Range(0.5f, 1f), p.startLifetime * UnityEngine.Random.Range(0.5f, 1f), p.startColor);
        }
    }

    void UpdateParticlePosition(GameObject g, Rigidbody rigidBody) {
        trackedObjects[g].LastPosition = g.transform.position;
        Vector3 position = new Vector3(g.transform.position.x, transform.position.y, g.transform.position.z);
        foreach (ParticleSystem p in distanceParticles) {
            // The emission velocity is a quarter of the body's velocity with its vertical part
            // removed, added on top of the particle's upward start speed.
            Vector3 velocity = rigidBody.velocity / 4;
            velocity -= Vector3.Project(velocity, Vector3.up);
            // Size scales with speed over 5, so a body moving at 10 units/s gives twice the start
            // size, which is then multiplied by a random 0.5 to 1.
            p.Emit(position, Vector3.up * p.startSpeed + velocity, p.startSize * rigidBody.velocity.magnitude / 5 * UnityEngine.Random.Range(0.5f, 1f), p.startLifetime * UnityEngine.Random.Range(0.5f, 1f), p.startColor);
        }
    }

    void OnTriggerEnter(Collider other) {
        // Enter and stay both add, so stay catches objects missed on enter. The key check avoids
        // adding the same object twice, which would throw a duplicate-key exception.
        if (!trackedObjects.ContainsKey(other.gameObject)) {
            AddTrackedGameObject(other.gameObject);
        }
    }

    void OnTriggerStay(Collider other) {
        if (!trackedObjects.ContainsKey(other.gameObject)) {
            AddTrackedGameObject(other.gameObject);
        }
    }

    void AddTrackedGameObject(GameObject go) {
        trackedObjects.Add(go, new TrackingInfo {
            LastTime = time,
            LastPosition = go.transform.position,
            Rigidbody = go.GetComponent<Rigidbody>()
        });
        Vector3 position = new Vector3(go.transform.position.x, transform.position.y, go.transform.position.z);
        PlayEnterParticles(position);
    }

    
    void OnTriggerExit(Collider other) {
        if (trackedObjects.ContainsKey(other.gameObject)) {
            trackedObjects.Remove(other.gameObject);
        }
    }

    void PlayEnterParticles(Vector3 pos) {
        if (enterParticlesPool) {
            enterParticlesPool.Play(pos);
        }
    }
}
