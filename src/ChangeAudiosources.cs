/*
 * Runs in edit mode as well as in play mode. Ticking find in the inspector sets spatialBlend to 1
 * (fully 3D) on each AudioSource found in the scene, except those on or under the ignore objects.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ChangeAudiosources : MonoBehaviour {
	public bool find = false;
	public GameObject[] ignore;
	AudioSource[] allSources;
	void Start () {
	
	}
	
	void Update () {
		if(find)
		{
			// The flag is cleared before searching, so each tick triggers a single scan.
			find=false;
			Find();
		}
	}
	void Find()
	{
		List<AudioSource> ignoreSources = new List<AudioSource>();
		foreach(GameObject go in ignore)
		{
			foreach(AudioSource s in go.GetComponentsInChildren<AudioSource>())
			{
				ignoreSources.Add(s);
			}
		}
		allSources = FindObjectsOfType<AudioSource>();
		foreach(AudioSource s in allSources)
		{
			if(!ignoreSources.Contains(s))
			{
				s.spatialBlend = 1;
			}
		}
		
	}
}
