using UnityEngine;
using Camera_GUI.GUI.HUD;

/// <summary>
/// Camera that follows the player and, while the camera button is held (and doLock allows it),
/// locks onto the nearest living enemy within distanceToEnemy: it then looks past the player at
/// that enemy and shows an indicator on it. Parts switch the camera into this state only while the
/// player's state is one of lockOnStatesAllowed.
/// </summary>
public class LockingCamera_CameraState : CameraState
{
	public bool doLock = true;
	public float distanceToEnemy = 10f;
	[EnumFlags]
	public CharacterState.StateType lockOnStatesAllowed;

	public float distance = 4f;
	public float height = 1f;

	public Texture2D indicatorTexture;
	public int indicatorSize = 25;

	protected bool isLocking;
	protected Enemy_CharacterController _TargetEnemy;
	private Transform target;
	private UISprite indicator;

	/// <summary>
	/// What the camera looks at while locking.
	/// </summary>
	public Transform Target
	{
		get { return target; }
		set { target = value; }
	}

	public virtual Enemy_CharacterController TargetEnemy
	{
		get { return _TargetEnemy; }
		protected set { _TargetEnemy = value; }
	}

	/// <summary>
	/// Keeps the current target while it lives and stays in range; otherwise takes the nearest
	/// enemy in range.
	/// </summary>
	public override void DoCameraHold()
	{
		if (!doLock)
		{
			return;
		}
		Player_CharacterController player = Level_Controller.player;
		Enemy_CharacterController enemy = TargetEnemy;
		if (enemy == null || !enemy.IsAlive || Vector3.Distance(enemy.transform.position, player.transform.position) > distanceToEnemy)
		{
			enemy = null;
			float best = float.MaxValue;
			foreach (Collider coll in Physics.OverlapSphere(player.transform.position, distanceToEnemy, player.enemy_LayerMask))
			{
				Enemy_CharacterController candidate = coll.GetComponent<Enemy_CharacterController>();
				float d = Vector3.Distance(coll.transform.position, player.transform.position);
				if (candidate != null && candidate.IsAlive && d < best)
				{
					best = d;
					enemy = candidate;
				}
			}
		}
		if (enemy != TargetEnemy)
		{
			TargetEnemy = enemy;
			Target = enemy == null ? null : (enemy.position_upperBody ? enemy.position_upperBody : enemy.transform);
		}
		isLocking = Target != null;
	}

	public override void DoCameraHoldRelease()
	{
		ReleaseTarget();
	}

	public void ReleaseTarget()
	{
		TargetEnemy = null;
		Target = null;
		isLocking = false;
	}

	/// <summary>
	/// Drops the lock and the indicator, and hands the camera back if it is in this state.
	/// </summary>
	public void ReleaseState()
	{
		ReleaseTarget();
		RemoveIndicator();
		CameraController controller = CameraController._instance;
		if (controller && controller.currentCameraState == this)
		{
			controller.ReleaseState();
		}
	}

	/// <summary>
	/// Leaving the state stops looking at the target; the target itself is dropped by
	/// ReleaseTarget, which the parts call.
	/// </summary>
	public override void EndState()
	{
		isLocking = false;
		RemoveIndicator();
	}

	public override void SetGravity()
	{
		camera_gravity = Level_Controller.player.gravityVector;
		camera_gravity.Normalize();
	}

	public override void SetTarget()
	{
		Transform player = Level_Controller.player.transform;
		camera_target = player.position + camera_gravity * height;
		if (isLocking && Target)
		{
			// Halfway to the target, so both the player and the enemy stay in view.
			camera_target = (camera_target + Target.position) / 2f;
		}
	}

	public override void SetPosition()
	{
		Transform player = Level_Controller.player.transform;
		if (isLocking && Target)
		{
			currentVector = Target.position - player.position;
		}
		if (currentVector == Vector3.zero)
		{
			currentVector = player.forward;
		}
		// The view direction stays level: the camera sits behind the player and height above.
		currentVector -= Vector3.Project(currentVector, camera_gravity);
		currentVector.Normalize();
		camera_position = player.position - currentVector * distance + camera_gravity * height;
		DrawIndicator();
	}

	/// <summary>
	/// Creates the (hidden) indicator once; calling it again does nothing.
	/// </summary>
	public void SetUpIndicator()
	{
		if (indicator == null && GUI_NGUI_Manager._instance != null && indicatorTexture != null)
		{
			indicator = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			indicator.name = name + "_LockIndicator";
			indicator.atlas = GUI_NGUI_Manager._instance.atlas;
			indicator.spriteName = indicatorTexture.name;
			indicator.alpha = 0;
		}
	}

	/// <summary>
	/// Hides the indicator; the next DrawIndicator shows it again if a target is locked.
	/// </summary>
	public void RemoveIndicator()
	{
		if (indicator != null)
		{
			indicator.alpha = 0;
		}
	}

	/// <summary>
	/// Shows the indicator over the locked target, hides it otherwise.
	/// </summary>
	protected virtual void DrawIndicator()
	{
		if (indicator == null)
		{
			return;
		}
		if (isLocking && Target)
		{
			Vector3 point = CameraController.WorldToScreenPoint(Target.position);
			indicator.SetRect(point.x - Screen.width / 2 - indicatorSize, point.y - Screen.height / 2 - indicatorSize, indicatorSize * 2, indicatorSize * 2);
			indicator.alpha = 1;
		}
		else
		{
			indicator.alpha = 0;
		}
	}
}
