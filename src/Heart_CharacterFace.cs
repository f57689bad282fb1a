/*
 * Each frame, while the parent's renderer is enabled, blinks the hit texture while the player is
 * hit-stunned or knocked down and blinks the dead texture while dying. In every other case the
 * face is hidden.
 */
using UnityEngine;

public class Heart_CharacterFace : CharacterFace
{
	public Texture2D hitTexture;

	public Texture2D deadTexture;

	private float HitBlinkPeriod = 0.4f;

	private float DeathBlinkPeriod = 0.1f;

	private void Update()
	{
		if (base.transform.parent.GetComponent<Renderer>().enabled)
		{
			if ((bool)Level_Controller.player && (Level_Controller.player.currentState.stateType == CharacterState.StateType.HIT_STUN || Level_Controller.player.currentState.stateType == CharacterState.StateType.KNOCKED_DOWN))
			{
				// On for the first quarter of each period: with 0.4 seconds, shown for 0.1 and
				// hidden for 0.3.
				if (Level_Controller.player.currentState.currentTimeInOperation % HitBlinkPeriod < HitBlinkPeriod / 4f)
				{
					SetOn(hitTexture);
				}
				else
				{
					SetOff();
				}
			}
			else if (Level_Controller.player != null && Level_Controller.player.currentState.stateType == CharacterState.StateType.DEATH)
			{
				// On for half of each 0.1 second period, so the death blink is faster than the hit
				// blink.
				if (Level_Controller.player.currentState.currentTimeInOperation % DeathBlinkPeriod < DeathBlinkPeriod / 2f)
				{
					SetOn(deadTexture);
				}
				else
				{
					SetOff();
				}
			}
			else
			{
				SetOff();
			}
		}
		else
		{
			SetOff();
		}
	}

	public void ForceTexture(Texture2D texture)
	{
		SetOn(texture);
	}
}
