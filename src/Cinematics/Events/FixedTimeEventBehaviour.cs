using SimpleRx.Subjects;
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{

    /// <summary>
    /// Event behaviour which has a fixed duration; raises change notifications when duration changes so places such as the
    /// editor can respond in an appropriate way to display changed durations.
    /// </summary>
    public abstract class FixedTimeEventBehaviour : TimedEventBehaviour, IFixedTimeEvent
    {
        /// <summary>
        /// Subject that alerts us whenever the duration changes.  Since durations can only change in the editor, this allows editing
        /// to respond to editor duration changes.
        /// </summary>
        ISubject<FixedTimeEventDurationChange> whenDurationChangedSubject = new Subject<FixedTimeEventDurationChange>();

        /// <summary>
        /// Duration of this event.
        /// 
        /// Protected setter so that it raises duration change events.
        /// </summary>
        [SerializeField]
        float duration;

        /// <summary>
        /// Last notified value for duration.  Since the property can be assigned via OnValidate, tracks the last alert value so that
        /// we know to raise a value changed in editor.
        /// </summary>
        float lastNotifiedDuration;

        public float Duration
        {
            get { return duration; }
            protected set
            {
                // Negative values are stored as zero.
                duration = Mathf.Max(0.0f, value);

                // Only notifies on a real change, so repeated validation of the same value raises
                // nothing.
                if (!Mathf.Approximately(duration, lastNotifiedDuration))
                {
                    lastNotifiedDuration = duration;
                    // Carries the clamped value, not the raw one that was assigned.
                    whenDurationChangedSubject.OnNext(new FixedTimeEventDurationChange(this, lastNotifiedDuration));
                }
            }
        }

        public SimpleRx.IObservable<FixedTimeEventDurationChange> WhenDurationChanged
        {
            get { return whenDurationChangedSubject; }
        }

        protected override void DoValidation()
        {
            base.DoValidation();
            // Runs the value through the setter so inspector edits, which write the field
            // directly, are clamped and notified.
            Duration = duration;    // Somewhat dumb to assign to self but we want the event raised.
        }
    }
}
