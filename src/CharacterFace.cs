/*
 * Shows or hides this object's renderer and, when shown, puts the stored texture on its material;
 * the one-argument SetOn replaces the stored texture first.
 */
using UnityEngine;

public class CharacterFace : MonoBehaviour
{
	public Texture2D texture;

	public void SetOn()
	{
		GetComponent<Renderer>().enabled = true;
		GetComponent<Renderer>().material.mainTexture = texture;
	}

	public void SetOn(Texture2D text)
	{
		texture = text;
		SetOn();
	}

	public void SetOff()
	{
		GetComponent<Renderer>().enabled = false;
	}
}
