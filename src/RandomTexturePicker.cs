using UnityEngine;

public class RandomTexturePicker : MonoBehaviour {

	[SerializeField]
	private Texture2D[] textures;

	// Use this for initialization
	void Start () {
		if(textures.Length > 0){
			Texture2D t = textures[Random.Range(0,textures.Length)];
			GetComponent<Renderer>().material.mainTexture = t;
			Vector3 localScale = transform.localScale;
			
			// Example: a 200×100 texture with x 2 gives scale (4, 2, 1); z is always forced to 1.
			if(t.width > t.height){
				float ratio = (float) t.width/t.height;
				localScale = new Vector3(localScale.x * ratio, localScale.x, 1);
			}else{
				float ratio = (float) t.height/t.width;
				localScale = new Vector3(localScale.y, localScale.y * ratio, 1);
			}
			
			transform.localScale = localScale;
		}else{
			Debug.LogWarning("No textures available");
		}
	}

}
