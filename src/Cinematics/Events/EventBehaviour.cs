/*
 * Base for take events placed as components; subclasses supply Run and RunIfSkipping, and may
 * override DoValidation, which Unity's OnValidate calls in the editor.
 */
using Sequences;
using UnityEngine;

namespace Cinematics.Events
{
    public abstract class EventBehaviour : MonoBehaviour, IEvent
    {
        public abstract void Run();
        public abstract bool RunIfSkipping { get; }

        protected virtual void DoValidation()
        {
        }

        void OnValidate()
        {
            DoValidation();
        }
    }
}
