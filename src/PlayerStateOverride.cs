/*
 * Debug overlay that draws one button per player state in a grid, starting 100 pixels down.
 * Clicking a button puts the player into that state.
 */
using UnityEngine;
using System.Linq;

public class PlayerStateOverride : MonoBehaviour {

	[SerializeField]
	private float height = 50.0f;
	[SerializeField]
	private int buttonsPerRow = 8;

	void Start () {
		GameInput.AbortMouseLock();
	}

	void OnGUI(){
		CharacterState[] states = Level_Controller.player.GetAllStates().ToArray();
		int width = Screen.width;
		
		int numStates = states.Length;
		// Example: 16 states at 8 per row gives 3 rows. The inner loop breaks at index 16, so the
		// third row draws nothing.
		int rows = 1 + (numStates / buttonsPerRow);
		
		int buttonWidth = (int)(width - 100)/buttonsPerRow;
		
		float y = 100;
		for(int row=0; row < rows; row++){
			for(int i=0; i < buttonsPerRow; i++){
				int currentIdx = i+row*buttonsPerRow;
				if(currentIdx >= states.Length)
					break;
				CharacterState state = states[currentIdx];
                Rect buttonRect = new Rect(50 + i * buttonWidth, y + height * row, buttonWidth, height);
                if (GUI.Button(buttonRect, state.uniqueName)){
					Level_Controller.player.SetState(state);
				}
			}
		}		
	}

}
