/*
 * Pairs an event, held through a serialized proxy, with a start time, and announces every change
 * of that time to subscribers. Setting StartTime stores the new value first and then publishes an
 * EventStartChange that carries the previous value.
 */
using Sequences;
using SimpleRx;
using SimpleRx.Subjects;
using System;
using UnityEngine;

namespace Cinematics.Events.Containers
{

    /// <summary>
    /// Notification payload: the take event whose start moved and the start it had before the
    /// change. The new start is read from Event.StartTime.
    /// </summary>
    public struct EventStartChange
    {
        public EventStartChange(TakeEvent ev, float prevValue)
            : this()
        {
            this.Event = ev;
            this.PrevValue = prevValue;
        }
        
        public TakeEvent Event { get; private set; }
        
        public float PrevValue { get; private set; }
    }
    
    [Serializable]
    public class TakeEvent
    {
        public TakeEvent()
        {
        }
        
        /// <summary>
        /// The proxy is created before Event is assigned because the Event setter writes into it.
        /// </summary>
        public TakeEvent(IEvent ev, float startTime)
        {
            this.eventToRun = new IEventProxy();
            this.Event = ev;
            this.startTime = startTime;
        }
        
        public float StartTime
        {
            get { return this.startTime; }
            // Notifies on every assignment, even one that keeps the same value. For example,
            // moving from 2 to 5 publishes PrevValue 2 while StartTime already reads 5.
            set 
            {
                float prevValue = this.startTime;
                this.startTime = value;
                this.whenStartChangedSubject.OnNext(new EventStartChange(this, prevValue));
            }
        }
        
        public IEvent Event
        {
            get 
            {
                // The parameterless constructor creates no proxy, so until one is assigned this
                // reports no event.
                if (this.eventToRun == null)
                {
                    return null;
                }

                IEvent ev = this.eventToRun.Result;
                return ev;
            }
            private set 
            {
                this.eventToRun.Result = value;
            }

        }
        
        public SimpleRx.IObservable<EventStartChange> WhenStartTimeChanged
        {
            get { return this.whenStartChangedSubject; }
        }
        
        [SerializeField]
        private float startTime;
        
        [SerializeField]
        private IEventProxy eventToRun;
        
        /// <summary>
        /// Not marked for serialization, so the initializer gives each instance its own subject.
        /// </summary>
        private ISubject<EventStartChange> whenStartChangedSubject = new Subject<EventStartChange>();
    }
}
