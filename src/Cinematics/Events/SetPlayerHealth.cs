/*
 * Writes the health field straight into the player's CurrentHealth. The default of 1 applies
 * unless it is changed in the Inspector.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Heart Health")]
public class SetPlayerHealth : EventBehaviour
{
	public int health = 1;
	public override bool RunIfSkipping{
		get { return true; }
	}
	
	public override void Run()
	{
        	Level_Controller.player.CurrentHealth = health;
    }
}
}
