/*
 * Chains its serialized step proxies into a linear Sequences graph, runs it and reports that
 * sequence's termination as its own. Steps resolves each proxy's Result into a list cached on
 * first use. Execute links the steps first to last with conditions that always pass, subscribes
 * OnNext to WhenComplete and starts the run. OnNext releases the subscription and the sequence
 * before completing. OnDestroy releases them if the object goes away mid-run.
 */
using Sequences;
using SimpleRx;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cinematics.Events;
using System;
using Assets.IUnified;

namespace Cinematics.Events.Containers
{
    /// <summary>
    /// Runs TimedEventBehaviours in sequence.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Sequence/Sequence: Step sequence")]
    class StepSequence : TimedEventBehaviour
    {
        //	-------
        //	 Props
        //	-------

        public override bool RunIfSkipping
        {
            get
            {
                return true;
            }
        }

        private IList<Sequences.ITimedEvent> Steps
        {
            get
            {
                // The list is built only once, so proxies changed in sequenceEvents after the
                // first access are not picked up through the getter.
                if (steps == null)
                {
                    // Null proxies become null entries, so positions stay aligned with the
                    // serialized list.
                    var eventsEnumerable = from step in sequenceEvents
                                           select step == null ? null : step.Result;

                    this.steps = new List<Sequences.ITimedEvent>(eventsEnumerable);
                }

                return steps;
            }
            set
            {
                // The setter copies the given steps and rebuilds the serialized proxies from them,
                // so both lists describe the same steps.
                this.steps = new List<Sequences.ITimedEvent>(value);
                this.sequenceEvents = steps.ToContainerList<ITimedEventProxy, Sequences.ITimedEvent>();
            }
        }

        //	----------
        //	 Overrides
        //	----------

        protected override void Execute()
        {
            // First() throws on an empty list, so at least one step is required. With steps A, B
            // and C, the loop builds A then B then C, and each edge's condition returns true.
            Sequences.Node<Sequences.ITimedEvent, Func<bool>> start = new Sequences.Node<Sequences.ITimedEvent, Func<bool>>(Steps.First(), () => true);
            Sequences.Node<Sequences.ITimedEvent, Func<bool>> builder = start;
            for (int index = 1; index < Steps.Count; ++index)
            {
                builder = builder.FollowedBy(Steps[index], () => true);
            }

            this.sequence = new Sequences.Sequence(new Sequences.DirectedGraph<Sequences.ITimedEvent, Func<bool>>(start));
            this.sequenceUnsubscriber = this.sequence.WhenComplete.Subscribe(this.OnNext);
            this.sequence.Run();

        }

        protected override void DoSkip()
        {
            // Without a running sequence there is nothing to skip, and sequence may be null.
            if (Running)
            {
                sequence.Skip();
            }
        }

        public void OnNext(Sequences.TimedEventComplete complete)
        {
            // The subscription and sequence are released before Complete, so this component drops
            // its references before the completion is reported.
            this.sequenceUnsubscriber.Dispose();
            this.sequenceUnsubscriber = null;
            this.sequence = null;
            this.Complete(complete.Termination);
        }

        void OnDestroy()
        {
            if (Running)
            {
                sequenceUnsubscriber.Dispose();
                sequenceUnsubscriber = null;
                sequence = null;
            }
        }

        //	---------
        //	 Members
        //	---------

        [SerializeField]
        private List<ITimedEventProxy> sequenceEvents;

        private List<Sequences.ITimedEvent> steps;
        private IDisposable sequenceUnsubscriber;
        private Sequences.Sequence sequence;
    }
}
