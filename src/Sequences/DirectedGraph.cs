using System;

namespace Sequences
{
    /// <summary>
    /// A graph of nodes reached from its origin by their transitions.
    /// </summary>
    public class DirectedGraph<TValue, TCondition>
    {
        public DirectedGraph(Node<TValue, TCondition> origin)
        {
            if (origin == null)
            {
                throw new ArgumentNullException("origin");
            }
            this.Origin = origin;
        }

        public Node<TValue, TCondition> Origin { get; private set; }
    }
}
