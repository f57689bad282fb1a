using UnityEngine;

namespace CheatSystem
{
	/// <summary>
	/// The cheats object that CheatInstantiate brings in from Resources "Cheats/Cheats" when the
	/// cheat buttons are held; the cheats are the CheatBehaviours it carries, run through
	/// ICheat.Execute. While one exists no other is brought in.
	/// </summary>
	public class Cheater : MonoBehaviour
	{
	}
}
