/*
 * Death state that warps time to a quarter, disables the player's collider, plays the death sound
 * and stops the music. Once Game_Controller.timeToTriggerDeath has passed, it starts a HUD fade
 * out. When the fade finishes, it disposes the time warp and reports the kill to Level_Controller
 * with levelToGoTo.
 */
using UnityEngine;
using System;

public class Telly_Death_State : CharacterState {
	public LevelLoader.Level levelToGoTo = LevelLoader.Level.DeathMenu;

	private float timetoTriggerDeath = 1.0f;
	protected bool isDying = false;

	protected IDisposable timeWarpDisposer;

	public override void SetBehaviour() {
        isDying = false;

        TimeWrapper.ResetTime();
        timeWarpDisposer = TimeWrapper.WarpTime(0.25f);

        player.GetComponent<Collider>().enabled = false;
		GUI_HUD.Instance.cinematicHUD.SetCinematicIn (false);

		// Scales playback so the first clip spans exactly the death delay; e.g. a 2 second clip
		// with a 1 second delay plays at speed 2.
		player.model_animation [animations [0].name].speed = animations [0].length/Game_Controller.timeToTriggerDeath;

        MainAudioController.PlaySound(Audio.SoundType.Death);
        MainAudioController.ChangeMusic(null);
    }
	
	public override void UpdateBehaviour() {
		player.RigidBody.velocity = Vector3.Slerp (player.RigidBody.velocity, Vector3.zero, 0.5f);

		if(currentTimeInOperation > Game_Controller.timeToTriggerDeath && !isDying) {
			isDying = true;
			Camera_GUI.GUI.HUD.HUDFade._instance.SetFadeOut(0.4f);
		}

		if(isDying && Camera_GUI.GUI.HUD.HUDFade._instance.fadeFinished) {
            timeWarpDisposer.Dispose();
            timeWarpDisposer = null;
            GameObject.FindGameObjectsWithTag("Level_Controller")[0].GetComponent<Level_Controller>().PlayerKilled(levelToGoTo);
		}
	}
}
