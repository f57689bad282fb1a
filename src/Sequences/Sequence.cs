using System;
using System.Collections.Generic;
using SimpleRx;
using SimpleRx.Subjects;

namespace Sequences
{
    /// <summary>
    /// Runs the timed events of a graph one at a time, starting at its origin. Each node is entered
    /// only if its condition holds; after an event succeeds, the first following node whose
    /// condition holds runs next, and the sequence completes with success when none does. An event
    /// that ends in any other way ends the sequence the same way.
    /// </summary>
    public class Sequence : ITimedEvent
    {
        private DirectedGraph<ITimedEvent, Func<bool>> graph;
        private ISubject<TimedEventComplete> whenCompleteSubject = new Subject<TimedEventComplete>();
        private Node<ITimedEvent, Func<bool>> current;
        private IDisposable unsubscriber;
        private bool skipping;
        private bool running;

        public Sequence(DirectedGraph<ITimedEvent, Func<bool>> graph)
        {
            if (graph == null)
            {
                throw new ArgumentNullException("graph");
            }
            this.graph = graph;
        }

        /// <summary>
        /// Always runs, so the events inside decide for themselves whether they run while
        /// skipping.
        /// </summary>
        public bool RunIfSkipping
        {
            get { return true; }
        }

        public bool Running
        {
            get { return running; }
        }

        public SimpleRx.IObservable<TimedEventComplete> WhenComplete
        {
            get { return whenCompleteSubject; }
        }

        public void Run()
        {
            if (running)
            {
                throw new InvalidOperationException("Cannot run the sequence while it is still executing.");
            }
            running = true;
            skipping = false;
            Enter(new Node<ITimedEvent, Func<bool>>[] { graph.Origin });
        }

        /// <summary>
        /// Skips the running event; from then on, events that run while skipping are skipped as
        /// soon as they start and the others are passed over.
        /// </summary>
        public void Skip()
        {
            if (!running || skipping)
            {
                return;
            }
            skipping = true;
            if (unsubscriber != null)
            {
                current.Value.Skip();
            }
        }

        private void Enter(IEnumerable<Node<ITimedEvent, Func<bool>>> candidates)
        {
            Node<ITimedEvent, Func<bool>> node = null;
            foreach (Node<ITimedEvent, Func<bool>> candidate in candidates)
            {
                if (candidate.Condition == null || candidate.Condition())
                {
                    node = candidate;
                    break;
                }
            }
            current = node;
            if (node == null)
            {
                Complete(TerminationState.Success);
                return;
            }

            ITimedEvent timedEvent = node.Value;
            // An empty node, or one that doesn't run while skipping, is passed over at once.
            if (timedEvent == null || skipping && !timedEvent.RunIfSkipping)
            {
                Enter(node.Transitions);
                return;
            }

            // Subscribed before Run, so an event that completes within Run is still followed.
            unsubscriber = timedEvent.WhenComplete.Subscribe(OnEventComplete);
            timedEvent.Run();
            if (skipping && current == node && unsubscriber != null)
            {
                timedEvent.Skip();
            }
        }

        private void OnEventComplete(TimedEventComplete complete)
        {
            if (unsubscriber == null || current == null || complete.Event != current.Value)
            {
                return;
            }
            unsubscriber.Dispose();
            unsubscriber = null;

            if (complete.Termination == TerminationState.Success)
            {
                Enter(current.Transitions);
            }
            else
            {
                Complete(complete.Termination);
            }
        }

        private void Complete(TerminationState termination)
        {
            running = false;
            current = null;
            whenCompleteSubject.OnNext(new TimedEventComplete(this, termination));
        }
    }
}
