using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    /// Take event for playing UITweens.  Assignes widget: game object to play tweens on.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Takes/Event: Play Tweens")]
    public class PlayTweens : EventBehaviour
    {
        /// <summary>
        /// game object with the possible tweens to Play
        /// </summary>
        public GameObject widget;

        /// <summary>
        /// Skipped with the sequence, so these UI tweens never play during a skip.
        /// </summary>
        public override bool RunIfSkipping { get { return false; } }

        /// <summary>
        /// Plays the tween.
        /// </summary>
        public override void Run()
        {
            UITweener[] tweens = widget.GetComponents<UITweener>();

            foreach (UITweener tn in tweens)
            {
                // Enabled first because a disabled tweener does not animate even after
                // PlayForward.
                tn.enabled = true;
                tn.PlayForward();
            }
        }
    }
}
