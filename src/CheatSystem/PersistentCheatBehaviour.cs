using SimpleRx;
using SimpleRx.Subjects;

namespace CheatSystem
{
	/// <summary>
	/// A cheat that stays on once executed, until executed again: each Execute flips IsActive,
	/// calls SwitchOn or SwitchOff, then publishes the change.
	/// </summary>
	public abstract class PersistentCheatBehaviour : CheatBehaviour, IPersistentCheat
	{
		#region IPersistentCheat interface

		private bool isActive = false;
		public bool IsActive { get { return isActive; } }

		public SimpleRx.IObservable<IPersistentCheat> WhenActiveChanged { get { return whenActiveChangedSubject; } }
		private ISubject<IPersistentCheat> whenActiveChangedSubject = new Subject<IPersistentCheat>();

		protected abstract void SwitchOn();
		protected abstract void SwitchOff();

		protected override void Activate()
		{
			isActive = !isActive;
			if (isActive)
			{
				SwitchOn();
			}
			else
			{
				SwitchOff();
			}
			whenActiveChangedSubject.OnNext(this);
		}

		#endregion
	}
}
