using System.Linq;
using QuavoVio.Extensions;
using UnityEngine;

namespace CheatSystem
{
	/// <summary>
	/// The cheats menu that CheatInstantiate brings in from Resources "Cheats/Cheats" when the cheat
	/// buttons are held. It gathers the cheats on its object and its children, and those of their
	/// generators, into groups by their Group paths, and shows the current group as GUI buttons:
	/// its subgroups, its cheats (run through ICheat.Execute) and a way back. While one exists no
	/// other is brought in.
	/// </summary>
	public class Cheater : MonoBehaviour
	{
		[SerializeField]
		private float height = 50.0f;
		[SerializeField]
		private float buttonWidth = 400.0f;

		private CheatGroup root = new CheatGroup();
		private CheatGroup current;

		void Start()
		{
			foreach (var cheat in GetComponentsInChildren<ICheat>())
			{
				root.AddCheat(cheat);
			}
			foreach (var generator in GetComponentsInChildren<ICheatGenerator>())
			{
				foreach (var cheat in generator.GenerateCheats())
				{
					root.AddCheat(cheat);
				}
			}
			current = root;
			GameInput.AbortMouseLock();
		}

		void OnGUI()
		{
			// A click changes the group shown from the next call on, so one click presses one button.
			var shown = current;
			float y = 100;
			if (shown != root)
			{
				var hierarchy = shown.Hierarchy;
				if (GUI.Button(new Rect(50, y, buttonWidth, height), "< " + shown.Title))
				{
					current = root.GetGroup(hierarchy.Slice(0, hierarchy.Length - 1));
				}
				y += height;
			}
			foreach (var group in shown.Subgroups.ToArray())
			{
				if (GUI.Button(new Rect(50, y, buttonWidth, height), group.Title + " >"))
				{
					current = group;
				}
				y += height;
			}
			foreach (var cheat in shown.Cheats.ToArray())
			{
				var persistent = cheat as IPersistentCheat;
				var title = (persistent == null) ? cheat.Title : cheat.Title + (persistent.IsActive ? " [ON]" : " [OFF]");
				if (GUI.Button(new Rect(50, y, buttonWidth, height), title))
				{
					cheat.Execute();
				}
				y += height;
			}
		}
	}
}
