/*
 * Invokes each configured EventDelegate in list order when run, passing over any whose isValid is
 * false. It runs during skips too.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cinematics.Events
{
	/// <summary>
	/// Calls a series of methods on other objects.
	/// </summary>
	[AddComponentMenu("Heart&Slash/Takes/Event: Call functions")]
	public class CallEvent: EventBehaviour
	{
		//	----------
		//	 Overrides
		//	----------
		
		public override bool RunIfSkipping
		{
			get
			{
				return true;
			}
		}
		
		public override void Run()
		{
			foreach (EventDelegate invocation in delegates)
			{
				if (invocation.isValid)
				{
					invocation.Execute();
				}
			}
		}

		//	-------
		//	 Props
		//	-------

		[SerializeField]
		public List<EventDelegate> delegates;
	}
}
