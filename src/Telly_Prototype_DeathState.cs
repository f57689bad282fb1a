/*
 * Handles death with a fade-out, then leaves the level. Each frame it halves the velocity toward
 * zero. Once timeToTriggerDeath has passed, it starts a single fade. When the fade finishes, it
 * disposes the time warp and picks the next level from the TUTORIAL_COMPLETED unlock. It then
 * destroys the player.
 */
using UnityEngine;
using Camera_GUI.GUI.HUD;

public class Telly_Prototype_DeathState : Telly_Death_State {
    
    #region Attributes 

    #region Exposed Attributes
    public LevelLoader.Level levelToGoToIfFirstTime = LevelLoader.Level.DeathMenu;

    #endregion

    #endregion

    #region Unity Scripting Functions

    #endregion

    #region Class Implementations

    public override void UpdateBehaviour()
    {

        // Halving per frame makes the slowdown depend on frame rate.
        player.RigidBody.velocity = Vector3.Slerp(player.RigidBody.velocity, Vector3.zero, 0.5f);

        // isDying ensures the fade is only requested once.
        if(currentTimeInOperation > Game_Controller.timeToTriggerDeath && !isDying)
        {
            isDying = true;

            HUDFade._instance.SetFadeOut(1.0f / 2.5f);
        }

        if(isDying && HUDFade._instance.fadeFinished)
        {

            timeWarpDisposer.Dispose();
            timeWarpDisposer = null;

            // OVERRIDING DEATH CONDITIONS TO ALLOW BONUS LEVEL ACCESS
            GameFlow.Unlocks.Unlock unlock = GameFlow.Unlocks.Unlock_System.GetUnlock("TUTORIAL_COMPLETED");

            // An unlock value of 0 means the first death. It sets the flag to 1, clears equipment
            // and goes to levelToGoToIfFirstTime; later deaths use levelToGoTo.
            if(unlock.unlock_value == 0)
            {
                // UNLOCK THE TUTORIAL FLAG
                GameFlow.Unlocks.Unlock_System.SetUnlock("TUTORIAL_COMPLETED" , 1 , true);

                Level_Controller.ClearEquipment ();
                GameObject.FindGameObjectsWithTag ("Level_Controller") [0].GetComponent<Level_Controller> ().PlayerKilled (levelToGoToIfFirstTime);

            }else
            {
                GameObject.FindGameObjectsWithTag("Level_Controller")[0].GetComponent<Level_Controller>().PlayerKilled(levelToGoTo);
            }
            // The player is destroyed after PlayerKilled has been told which level to load.
            Destroy(Level_Controller.player.gameObject);
        }
    }
    #endregion
}
