/*
 * Spawns the cheat menu from Resources when every configured button is held for longer than
 * waitTime seconds, then plays a sound. cheatDetectionTime is null while the buttons are not held
 * and starts at zero on the first frame of a hold. It then accumulates deltaTime and resets on
 * release, enable or disable.
 */
using Audio;
using CheatSystem;
using UnityEngine;

namespace CheatSystem
{
	public class CheatInstantiate : MonoBehaviour
	{
		[SerializeField] private InputButton[] buttons;
		[SerializeField] private float waitTime = 10;
		
		private float? cheatDetectionTime;
		
		private void OnEnable()
		{
			cheatDetectionTime = null;
		}
		private void OnDisable()
		{
			cheatDetectionTime = null;
		}
	
		private void Update()
		{
			if (!cheatDetectionTime.HasValue)
			{
				if (GameInput.ArePressed(buttons))
				{
					cheatDetectionTime = 0;
				}
			}
			else if (GameInput.ArePressed(buttons))
			{
				var previous = cheatDetectionTime.Value;
				cheatDetectionTime = cheatDetectionTime + Time.deltaTime;
				// The crossing test fires once per hold. Example with waitTime 10: previous 9.98
				// and now 10.01 spawns; later frames start at 10 or more and do nothing. It is
				// also skipped if a Cheater already exists.
				if (previous < waitTime &&
				    cheatDetectionTime.Value > waitTime &&
				    !FindObjectOfType<Cheater>())
				{
					Instantiate(Resources.Load<Cheater>("Cheats/Cheats"));
					MainAudioController.PlaySound(SoundType.LevelUp);
				}
			}
			else
			{
				cheatDetectionTime = null;
			}
		}
	}
}
