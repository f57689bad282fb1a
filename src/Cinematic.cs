/*
 * Base class for cinematics driven by flags. Play marks the cinematic as playing and played,
 * optionally brings in the cinematic HUD, and runs the overridable PlayCinematic coroutine. Update
 * ends the cinematic when the HUD reports a skip while the game is out of control.
 */
using UnityEngine;
using System.Collections;

public class Cinematic : MonoBehaviour {

	public bool autoPlay;		
	public bool isPlaying;	
	public bool hasPlayed;	
	public bool repeats;		
	public bool takesControl;	
	public bool skippable = true;

	public void Play()
    {

		isPlaying = true;
		hasPlayed = true;
		
		if ( takesControl )
        {
			GUI_HUD.Instance.cinematicHUD.SetCinematicIn(skippable);
		}
		
		// The default PlayCinematic waits one frame and does nothing else.
		StartCoroutine(PlayCinematic());
		
	}
	
	public virtual IEnumerator PlayCinematic()
    {
		yield return null;
	}
	
	public virtual void Set()
    { 
	}
	
	public virtual void SetEnd()
    { 
	}
	
	void Update()
    {	
	
		if ( !Game_Controller.isInControl && GUI_HUD.Instance.cinematicHUD.cinematicSkipped )
        {
			EndCinematic();	// set the end stuff
		}
	}
	
	public virtual void EndCinematic()
    {
		// Update keeps calling this while the skip flag stays set, so this guard limits SetEnd to
		// once per play.
		if ( isPlaying )
        {
			isPlaying = false;
			if ( takesControl )
            {
			    GUI_HUD.Instance.cinematicHUD.SetCinematicOut();
			}
			SetEnd();
		}
	}

}
