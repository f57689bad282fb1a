using UnityEngine;
using Camera_GUI.GUI.HUD;

/// <summary>
/// Lock marker of a shield's guard. The guard states set inLock and ease targetLockPosition toward
/// the locked enemy by targetLockInterpolation; the marker fades in over targetLockTime while
/// locked and fades out after.
/// </summary>
public class Shield_Lock_Indicator : MonoBehaviour
{
	public bool inLock;
	public Vector3 targetLockPosition;
	public float targetLockTimer;
	public float targetLockInterpolation = 0.3f;
	public float targetLockTime = 0.6f;

	public Texture2D lockTexture;
	/// <summary>
	/// Marker size as a share of the screen height.
	/// </summary>
	public float lockSize = 0.1f;

	private UISprite lockSprite;

	void Update()
	{
		if (inLock)
		{
			targetLockTimer = Mathf.Min(targetLockTime, targetLockTimer + Time.deltaTime);
		}
		else
		{
			targetLockTimer = Mathf.Max(0, targetLockTimer - Time.deltaTime);
		}

		if (lockSprite == null)
		{
			if (GUI_NGUI_Manager._instance == null || lockTexture == null)
			{
				return;
			}
			lockSprite = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			lockSprite.name = "Shield_Lock";
			lockSprite.atlas = GUI_NGUI_Manager._instance.atlas;
			lockSprite.spriteName = lockTexture.name;
		}

		if (targetLockTimer > 0)
		{
			// Screen pixels measured from the screen's centre, y up.
			Vector3 point = CameraController.WorldToScreenPoint(targetLockPosition);
			float size = Screen.height * lockSize;
			lockSprite.SetRect(point.x - Screen.width / 2 - size / 2, point.y - Screen.height / 2 - size / 2, size, size);
			lockSprite.width = (int)size;
			lockSprite.height = (int)size;
			lockSprite.alpha = targetLockTimer / targetLockTime;
		}
		else
		{
			lockSprite.alpha = 0;
		}
	}

	void OnDestroy()
	{
		if (lockSprite != null && GUI_NGUI_Manager._instance != null)
		{
			GUI_NGUI_Manager._instance.panel.RemoveWidget(lockSprite);
			Destroy(lockSprite.gameObject);
		}
	}
}
