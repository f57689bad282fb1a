/*
 * Restores the first Enemy_CharacterController found in the scene to full health by copying its
 * maxHealth into its currentHealth.
 */
using UnityEngine;
using Cinematics.Events;
using Cinematics;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Tutorial Event: Make Slash Vulnerable")]
public class MakeEnemyVulnerable : EventBehaviour 
{
	public override bool RunIfSkipping { get { return true; } }
	public override void Run() {
		
		FindObjectOfType<Enemy_CharacterController>().currentHealth = FindObjectOfType<Enemy_CharacterController>().maxHealth;//Max health
	}
}
}
