/*
 * Base class for a cheat component: subclasses supply Group, Title and Activate, and Execute runs
 * Activate and then notifies WhenActivated subscribers with this cheat.
 */
using SimpleRx;
using System;
using QuavoVio.Extensions;
using SimpleRx.Subjects;
using UnityEngine;

namespace CheatSystem
{
	public abstract class CheatBehaviour : MonoBehaviour, ICheat
	{
		#region ICheat interface
	
		public SimpleRx.IObservable<ICheat> WhenActivated { get { return whenActivatedSubject; } }
		private ISubject<ICheat> whenActivatedSubject = new Subject<ICheat>();
		
		public abstract string Group { get; }
		public abstract string Title { get; }
		
		protected abstract void Activate();
		
		public void Execute()
		{
			Activate();
			// Subscribers are notified only after Activate returns, so they see its effects; if
			// Activate throws, nothing is published.
			whenActivatedSubject.OnNext(this);
		}
		
		#endregion
	}
}
