/*
 * An instant event that calls Verify on the current platform, then starts the countdown of the
 * DelayedSceneChange required on the same object.
 */
using GameFlow.Alpha;
using Multiplatform;
using Sequences;
using UnityEngine;

namespace Cinematics.Events {
    /// <summary>Start counting down the demo</summary>
    [RequireComponent(typeof(DelayedSceneChange))]
    public class DemoCountDownEvent : EventBehaviour {
        public override bool RunIfSkipping { get { return true; } }

        public override void Run() {
			Platform.Current.Verify();
            GetComponent<DelayedSceneChange>().StartCountDown();
        }
    }
}
