/*
 * On Start, sets each listed AudioSource's volume to the current master fx volume, a one-time
 * snapshot that later setting changes do not update.
 */
using UnityEngine;

public class SetBaseSound : MonoBehaviour {

	public AudioSource[] sources;
	
	// Use this for initialization
	void Start () {
		foreach (AudioSource source in sources)
		{
			source.volume = MainAudioController.BaseSoundVolume;
		}
	}
}
