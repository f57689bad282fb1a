/*
 * Runs an arena fight in the same order as the other combat cinematic. If the spawner can spawn,
 * it locks the room's corridors, warns, shows a start camera while spawning, waits for all enemies
 * to die, then shows the clear message with time warped to 0.1, unlocks the corridors and ends
 * combat audio. Here the end camera is optional. The warning is cleared and the saved camera
 * position restored before the start camera is released.
 */
using UnityEngine;
using System.Collections;

public class Arena_Cinematic : Cinematic {

	public EnemySpawner enemySpawner;
	
	public Room_Controller room;
	
	public CameraState startCamera;
	public float startCameraTime;
	
	/// <summary>
	/// The end camera may be left unset; the wait, warp and message still run without a camera
	/// change.
	/// </summary>
	public ArenaOut_CameraState endCamera;
	public float endCameraTime;
	
	public float distanceMax=100;
	
	// Use this for initialization
	void Start () {
		
        // The parent must carry the Room_Controller whose doors are locked and unlocked.
        room = transform.parent.GetComponent<Room_Controller>();

	}
	
	public override IEnumerator PlayCinematic()
    {
        if ( enemySpawner.CanSpawn() )
        {

            MainAudioController.StartCombat();

            foreach ( Door_Controller door in room.doors )
            {
                if ( door.corridor )
                {
                    door.corridor.Locked = true;
                }
            }

            GUI_HUD.Instance.arenaHUD.SetArenaWarning();

            // Saved here and restored after the start camera, so the view returns to where the
            // player was.
            Vector3 cpos = CameraController.GameCamera.transform.position;
            CameraController._instance.SetState(startCamera);

            enemySpawner.roomThisSpawnsTo.SpawnEnemies();

            // Enemies spawn before this wait, so the start camera shows them appearing.
            yield return new WaitForSeconds( startCameraTime );

            GUI_HUD.Instance.cinematicHUD.SetCinematicOut();
            GUI_HUD.Instance.arenaHUD.ClearMessage();

            CameraController.GameCamera.transform.position = cpos;

            CameraController._instance.ReleaseState();

            while ( enemySpawner.Alive ) yield return null;

            if ( endCamera != null )
            {
                CameraController._instance.SetState( endCamera );
            }

            // Disposed only after the end-camera wait, so the warp lasts for the whole clear
            // message.
            var timeWarpDisposer = TimeWrapper.WarpTime(0.1f);

            GUI_HUD.Instance.arenaHUD.SetArenaClear();

            yield return new WaitForSeconds(endCameraTime);

            CameraController._instance.ReleaseState();
            GUI_HUD.Instance.arenaHUD.ClearMessage();
            timeWarpDisposer.Dispose();

            foreach ( Door_Controller door in room.doors )
            {
                if ( door.corridor )
                {
                    door.corridor.Locked = false;
                }
            }

            MainAudioController.EndCombat();

        }
        else
        {
            GUI_HUD.Instance.cinematicHUD.SetCinematicOut();
        }

    }

    

    
}
