/*
 * Scrolls the plane's texture by time times each axis speed, and moves waterParticles to where a
 * downward ray from waterOrigin hits.
 */
using UnityEngine;

public class FallingWater : MonoBehaviour {

	public Renderer plane;
	float time = 0;
	public float ySpeed = 0.1f;
	public float xSpeed = 0.125f;
	public ParticleSystem waterParticles;
	public float waterDistance;
	public Transform waterOrigin;
	public LayerMask waterLayers;
	void FixedUpdate () {
		time+=Time.deltaTime;
		plane.material.mainTextureOffset = new Vector2(time*xSpeed,time*ySpeed);
		RaycastHit hit;
		// When the ray misses within waterDistance, the particles stay at their last hit point.
		if (Physics.Raycast(waterOrigin.transform.position, -waterOrigin.up, out hit, waterDistance, waterLayers)) {
			waterParticles.transform.position = hit.point;
		}
	}
}
