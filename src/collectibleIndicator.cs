/*
 * Animates a collectible marker: three rings spin on permuted axes and two letter objects turn
 * about Y.
 */
using UnityEngine;

public class CollectibleIndicator : MonoBehaviour
{
	public Transform circle1;
	public Transform circle2;
	public Transform circle3;
	public ParticleSystem particles;
	public GameObject letter1;
	public GameObject letter2;
	public float circleRotation1 = 180;
	public float circleRotation2 = -90;
	public float circleRotation3 = 300;
	public float letterRotation = 30;

	void Start ()
	{
		
	}

	/// <summary>
	/// Both letters receive the same texture.
	/// </summary>
	public void SetTextures(Texture2D tex)
	{
		letter1.GetComponent<Renderer>().material.mainTexture = tex;
		letter2.GetComponent<Renderer>().material.mainTexture = tex;
	}
	
	void Update ()
	{
		// Ring rates are degrees per second because they are scaled by deltaTime.
		circle1.Rotate(new Vector3(circleRotation1, circleRotation3, circleRotation2) * Time.deltaTime);
		circle2.Rotate(new Vector3(circleRotation3, circleRotation2, circleRotation1) * Time.deltaTime);
		circle3.Rotate(new Vector3(circleRotation2, circleRotation1, circleRotation3) * Time.deltaTime);

		// Letters turn letterRotation degrees every frame, so their speed follows the frame rate.
		letter1.transform.Rotate(new Vector3(0, letterRotation, 0));
		letter2.transform.Rotate(new Vector3(0, letterRotation, 0));
	}
}
