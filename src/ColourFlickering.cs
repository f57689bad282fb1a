/*
 * Flickers a renderer's material between black and its original colour, using a curve over time as
 * the per-frame chance of staying lit.
 */
using UnityEngine;

public class ColourFlickering : MonoBehaviour {

	public AnimationCurve flicker;

	private Material mat;

	private Color origColor;

	private float time;

	private bool off;

	// Use this for initialization
	void Start () {
		mat = this.GetComponent<Renderer>().material;
		origColor = mat.color;
	}
	
	// Update is called once per frame
	void Update () {
		
		time += Time.deltaTime;

		var value = flicker.Evaluate (time);
		var rand = Random.value;
		// A curve value of 0.8 turns the material black on about 20% of frames and restores it on
		// about 80%.
		if(!off && value < rand){
			mat.color = Color.black;
			off = true;
		}else if(off && value > rand){
			mat.color = origColor;
			off = false;
		}



	}
}
