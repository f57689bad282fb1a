// Stand-in for the IUnified add-on (Assets.IUnified): serializable containers that hold an object and give it as an interface.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IUnified
{
    /// <summary>
    /// A scene object is kept in a serialized field, so copies of the scene point at the copied
    /// object; any other implementation is kept as it is.
    /// </summary>
    [Serializable]
    public class IUnifiedContainer<TResult> where TResult : class
    {
        [SerializeField]
        private UnityEngine.Object objectField;

        private TResult plainResult;

        /// <summary>
        /// Null once the held scene object is destroyed.
        /// </summary>
        public TResult Result
        {
            get { return objectField != null ? objectField as TResult : plainResult; }
            set
            {
                objectField = value as UnityEngine.Object;
                plainResult = value is UnityEngine.Object ? null : value;
            }
        }
    }

    public static class IUnifiedContainerExtensions
    {
        public static List<TContainer> ToContainerList<TContainer, TResult>(this IEnumerable<TResult> results)
            where TContainer : IUnifiedContainer<TResult>, new()
            where TResult : class
        {
            List<TContainer> containers = new List<TContainer>();
            foreach (TResult result in results)
            {
                TContainer container = new TContainer();
                container.Result = result;
                containers.Add(container);
            }
            return containers;
        }
    }
}
