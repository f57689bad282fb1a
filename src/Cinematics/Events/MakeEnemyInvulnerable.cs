/*
 * Sets the currentHealth of the first Enemy_CharacterController found in the scene to the fixed
 * value 1000. RunIfSkipping is true.
 */
using UnityEngine;
using Cinematics.Events;
using Cinematics;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Give Max Health To Slash")]
public class MakeEnemyInvulnerable : EventBehaviour 
{
	public override bool RunIfSkipping { get { return true; } }
	public override void Run() {
		
		FindObjectOfType<Enemy_CharacterController>().currentHealth = 1000;
	}
}
}
