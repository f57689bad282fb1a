/*
 * Plays every assigned tween forward the first time the level controller reports the level as
 * generated, then drops the subscription.
 */
using UnityEngine;
using SimpleRx;

public class PlayOnLevelBuilt : MonoBehaviour
{
	[SerializeField] public UITweener[] tweens;

	private System.IDisposable levelBuiltDisposer;

	void Awake()
	{
		var levelController = Object.FindObjectOfType<Level_Controller>();
		levelBuiltDisposer = levelController.OnLevelGenerated.Subscribe(new AnonymousObserver<bool>(OnLevelBuiltChanged));
	}

	private void OnLevelBuiltChanged(bool built)
	{
		if (built)
		{
			for (var i = 0; i < tweens.Length; i++)
			{
				tweens[i].PlayForward();
			}
			// Disposing after the first true stops later notifications, so the tweens play only
			// once.
			levelBuiltDisposer.Dispose();
			levelBuiltDisposer = null;
		}
	}
}
