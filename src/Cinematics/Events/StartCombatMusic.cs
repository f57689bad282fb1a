/*
 * Calls MainAudioController.StartCombat when run. RunIfSkipping is true.
 */
using UnityEngine;

namespace Cinematics.Events
{
[AddComponentMenu("Heart&Slash/Takes/Event: Start combat music")]
public class StartCombatMusic : EventBehaviour
{
	public override bool RunIfSkipping{
		get { return true; }
	}

	public override void Run()
	{
        MainAudioController.StartCombat();
    }
}
}
