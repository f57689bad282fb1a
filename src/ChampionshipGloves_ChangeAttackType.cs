using UnityEngine;

/// <summary>
/// Component with no behavior.
/// </summary>
public class ChampionshipGloves_ChangeAttackType : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
