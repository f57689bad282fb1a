/*
 * With set true, makes sure the player has a MaxLife_Modifier, registers it through AddModifier
 * and restarts it with timeEllapsed 0 and modifierLength -1. With set false, an existing modifier
 * gets modifierLength 1 and a missing one is left missing.
 */
using UnityEngine;
using Cinematics.Events;
using Cinematics;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Set Player Always Max Health")]
public class SetPlayerAlwaysMaxHealth : EventBehaviour 
{
	public bool set = true;
	public override bool RunIfSkipping { get { return true; } }
	public override void Run() {
		if(set){
			// The component is created only when missing, so repeated runs reuse the same
			// instance.
			if(!Level_Controller.player.GetComponent<MaxLife_Modifier>()){
				Level_Controller.player.gameObject.AddComponent<MaxLife_Modifier>();
			}
			Level_Controller.player.AddModifier(Level_Controller.player.GetComponent<MaxLife_Modifier>());
        	Level_Controller.player.GetComponent<MaxLife_Modifier>().timeEllapsed = 0.0f;
			Level_Controller.player.GetComponent<MaxLife_Modifier>().modifierLength = -1;
		}else{
			if(Level_Controller.player.GetComponent<MaxLife_Modifier>()){
				Level_Controller.player.GetComponent<MaxLife_Modifier>().modifierLength = 1f;
			}
		}
	}
}
}
