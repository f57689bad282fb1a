using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    /// Take event for playing UITweens for an interactable where the widget itself is the parent of the logic (but can have child elements).
    /// Assigns widget: game object to play tweens on.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Takes/Event: Play Tweens In Children")]
    public class PlayTweensChildren : EventBehaviour
    {
        /// <summary>
        /// game object with the possible tweens to Play
        /// </summary>
        public GameObject widget;

        public override bool RunIfSkipping
        {
            get { return false; }
        }

        /// <summary>
        /// Plays the tweens on the prefab.
        /// </summary>
        public override void Run()
        {
            // Includes tweeners on the widget itself as well as on active children.
            UITweener[] tweens = widget.GetComponentsInChildren<UITweener>();

            foreach (UITweener tn in tweens)
            {
                tn.enabled = true;
                tn.PlayForward();
            }
        }
    }
}
