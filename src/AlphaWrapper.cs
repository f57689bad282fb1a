/*
 * Fades a label along alphaCurve over maxTime seconds, then loads nextLevel once. A key pressed
 * after the first half second jumps the fade close to its end. When url is set, the object
 * survives scene loads so that quitting a built player opens that address.
 */
using UnityEngine;

public class AlphaWrapper : MonoBehaviour
{
	[SerializeField]
	private string url = "https://feedback.example/forms/alpha/viewform";
	
	private float time;
	public float maxTime = 5f;

	public AnimationCurve alphaCurve;

	public UILabel label;

	[SerializeField]
	private LevelLoader levelLoader;
	[SerializeField]
	private LevelLoader.Level nextLevel;

	private bool ending = false;
	private bool ended = false;

	private void Start()
	{
		TimeWrapper.ResetTime();
		if(!string.IsNullOrEmpty(this.url))
		{
			DontDestroyOnLoad(this.transform.gameObject);
		}
	}

	private void Update()
	{
		if(this.label != null)
		{
			this.time += Time.deltaTime;
			var alpha = this.alphaCurve.Evaluate(this.time / this.maxTime);
			this.label.color = new Color(1f, 1f, 1f, alpha);

			if(!this.ended && this.time > this.maxTime)
			{
				this.ended = true;
				this.levelLoader.LoadLevel(this.nextLevel);
			}

			if (!this.ending && this.time > 0.5f && this.WasKeyPressed)
			{
				this.ending = true;
				// Jumps to 95% of maxTime (4.75 of 5 seconds), so the tail of the curve still
				// plays before the load; Max leaves a later time as it is.
				time = Mathf.Max(this.time, this.maxTime*0.95f);
			}
		}
	}

	private bool WasKeyPressed
	{
		get { return Input.anyKeyDown; }
	}

	private void OnApplicationQuit()
	{
		// In the editor the page is not opened.
		if(!Application.isEditor && !string.IsNullOrEmpty(this.url))
		{
			Application.OpenURL(this.url);
		}
	}
}
