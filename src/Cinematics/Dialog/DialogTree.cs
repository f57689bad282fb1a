/*
 * A timed event that plays a dialog tree. On Execute it rebuilds a directed graph from baseNode,
 * pairing each node's speeches with a guard function, and runs that graph as a Sequence. When the
 * sequence completes, it drops the subscription and reference and completes with Success. Skipping
 * is passed on to the running sequence, and RunIfSkipping is true so the tree still runs during a
 * skip.
 */
namespace Cinematics.Dialog
{
    using System;

    using UnityEngine;

    using Sequences;
    using SimpleRx;

    using Events;

    [Serializable]
    public class DialogTree : TimedEventBehaviour
    {

        [SerializeField]
        DialogNode      baseNode;
        public DialogNode BaseNode
        {
            get
            {
                return baseNode;
            }
        }

        public
        override
        bool RunIfSkipping
        {
            get
            {
                return true;
            }
        }

        Sequence sequence;
        IDisposable sequenceUnsubscriber;

        protected
        override 
        void Execute()
        {

            // The graph is rebuilt from the current nodes on every Execute, so edits to the tree
            // take effect on the next run.
            sequence = new Sequence( ToSequenceGraph() );
            sequenceUnsubscriber = sequence.WhenComplete.Subscribe(  OnSequenceComplete );
            sequence.Run();
        }

        protected
        override
        void DoSkip()
        {
            // This needs Execute to have created the sequence; after completion the field is null.
            sequence.Skip();
        }

        void OnSequenceComplete( TimedEventComplete sequence )
        {
            sequenceUnsubscriber.Dispose();
            sequenceUnsubscriber = null;
            // The parameter shadows the field, so this. is needed to clear the stored sequence.
            this.sequence = null;
            Complete( TerminationState.Success );
        }

        DirectedGraph<ITimedEvent, Func<bool>> ToSequenceGraph()
        {
            return ToSequenceGraph( baseNode );
        }

        /// <summary>
        /// The conversion is depth-first: each child subtree becomes its own graph, and its origin
        /// is added as a transition from this node. A root with two leaf children gives an origin
        /// with two transitions.
        /// </summary>
        static DirectedGraph<ITimedEvent, Func<bool>> ToSequenceGraph( DialogNode node )
        {

            var originNode = ToSequenceNode( node );

            foreach ( var childNode in node.Children )
            {
                originNode.AddTransition( ToSequenceGraph( childNode ).Origin );
            }

            return new DirectedGraph<ITimedEvent, Func<bool>>( originNode );

        }

        static Node<ITimedEvent, Func<bool>> ToSequenceNode( DialogNode node )
        {

            // A condition is used only when it is both valid and enabled; otherwise the node gets
            // a guard that always returns true.
            if ( node.Condition.isValid && node.Condition.isEnabled )
            {
                var condition = node.Condition.GetFunc();
                return new Node<ITimedEvent, Func<bool>>( node.Speeches, condition );
            }
            else
            {
                return new Node<ITimedEvent, Func<bool>>( node.Speeches, () => true );
            }

        }

    }

}
