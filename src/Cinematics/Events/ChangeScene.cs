/*
 * Loads the named scene through Application.LoadLevel when executed. DoSkip is empty, so a skip
 * does not load it.
 */
using UnityEngine;

namespace Cinematics.Events
{
	/// <summary>
	/// Change Scene.
	/// </summary>
	public class ChangeScene : TimedEventBehaviour
	{
		[SerializeField]
		private string scene = string.Empty;
		
		public override bool RunIfSkipping
		{
			get
			{
				return true;
			}
		}
		
		protected override void Execute()
		{
			Application.LoadLevel(scene);
		}
		
		protected override void DoSkip()
		{
		}
	}
}
