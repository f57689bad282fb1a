using System.Collections.Generic;

namespace Sequences
{
    /// <summary>
    /// A node of a DirectedGraph: a value, the condition under which the node may be entered, and
    /// the nodes that may follow it, in the order they were added.
    /// </summary>
    public class Node<TValue, TCondition>
    {
        private List<Node<TValue, TCondition>> transitions = new List<Node<TValue, TCondition>>();

        public Node(TValue value, TCondition condition)
        {
            this.Value = value;
            this.Condition = condition;
        }

        public TValue Value { get; private set; }

        public TCondition Condition { get; private set; }

        public IList<Node<TValue, TCondition>> Transitions
        {
            get { return transitions.AsReadOnly(); }
        }

        public void AddTransition(Node<TValue, TCondition> next)
        {
            transitions.Add(next);
        }

        /// <summary>
        /// Adds a transition to a new node and returns that node, so a chain can be built step by
        /// step: a.FollowedBy(b, c).FollowedBy(d, e).
        /// </summary>
        public Node<TValue, TCondition> FollowedBy(TValue value, TCondition condition)
        {
            Node<TValue, TCondition> next = new Node<TValue, TCondition>(value, condition);
            AddTransition(next);
            return next;
        }
    }
}
