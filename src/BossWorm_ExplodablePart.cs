/*
 * Piece that, once broken, is released as a free physics body, blown outward, then faded and
 * destroyed after dissapearTime seconds.
 */
using System;
using UnityEngine;

public class BossWorm_ExplodablePart : MonoBehaviour
{
	public Shader dissapearShader;

	private bool dissapear;

	private float dissapearTimer;

	public float explosionStrength = 500f;

	public float dissapearTime = 4f;

	public void Break(Vector3 position)
	{
		base.GetComponent<Collider>().enabled = true;
		Rigidbody component = base.GetComponent<Rigidbody>();
		component.drag = 0.1f;
		component.angularDrag = 0.1f;
		if (component.isKinematic)
		{
			component.isKinematic = false;
		}
		base.transform.parent = null;
		component.WakeUp();
		// The blast centre is jittered up to 2 units from the hit point, and the radius is twice
		// the piece's distance to that point, with an upward modifier of 1.
		component.AddExplosionForce(this.explosionStrength, position + UnityEngine.Random.insideUnitSphere * 2f, (position - base.transform.position).magnitude * 2f, 1f);
		this.dissapear = true;
		Color color = base.GetComponent<Renderer>().material.color;
		// The copied material takes the fade shader; the colour is read first and reapplied after
		// the swap.
		base.GetComponent<Renderer>().material = new Material(base.GetComponent<Renderer>().material);
		base.GetComponent<Renderer>().material.shader = this.dissapearShader;
		base.GetComponent<Renderer>().material.color = color;
		base.gameObject.layer = LayerMask.NameToLayer("DettachedMovable_Elements");
	}

	private void FixedUpdate()
	{
		if (this.dissapear)
		{
			this.dissapearTimer += Time.deltaTime;
			// Alpha follows sin(π/2 · remaining fraction): 1 at the break, about 0.71 at half time
			// and 0 at the end, so the fade starts slowly.
			float alpha = Mathf.Sin(1.57079637f * Mathf.Max(0f, 1f - this.dissapearTimer / this.dissapearTime));
			base.GetComponent<Renderer>().material.color = new Color(base.GetComponent<Renderer>().material.color.r, base.GetComponent<Renderer>().material.color.g, base.GetComponent<Renderer>().material.color.b, alpha);
			if (this.dissapearTimer > this.dissapearTime)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}
}
