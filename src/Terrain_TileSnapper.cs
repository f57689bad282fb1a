using UnityEngine;
using UnExt;

/// <summary>
/// Component with empty Start and Update; it has no effect as written.
/// </summary>
public class Terrain_TileSnapper : MonoBehaviour {

	void Start () {
		
	}

	// Update is called once per frame
	void Update () {

	}
}
