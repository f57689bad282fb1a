/*
 * At Start keeps one randomly chosen entry of alternatives and destroys every other one; an empty
 * array does nothing.
 */
using UnityEngine;

public class ScavengerPartSwap : Renderable_Part {

    public GameObject[] alternatives;
	// Use this for initialization
	void Start () {

	    // Integer Random.Range excludes its upper bound: three alternatives give 0, 1 or 2.
	    int keep = Random.Range(0, alternatives.Length);
		if (keep == alternatives.Length) {
		    keep = alternatives.Length - 1;
        }

        for (int i = 0; i < alternatives.Length; i++) {
            if (i != keep) {
                Destroy(alternatives[i]);
            }
        }
    
	}

}
