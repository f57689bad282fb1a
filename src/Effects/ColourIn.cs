/*
 * Tints the renderer's material along a gradient for time seconds after each enable, then removes
 * this component if destroyWhenFinished is set.
 */
using System.Collections;
using UnityEngine;

namespace Effects {
    public class ColourIn : MonoBehaviour {
        [SerializeField]
        private Gradient colorRange;
        [SerializeField]
        private float time;
        [SerializeField]
        private bool destroyWhenFinished = true;

        void OnEnable() {
            StartCoroutine(ModifyColour());
        }

        private IEnumerator ModifyColour() {
            var startTime = Time.time;
            // If time is zero or below, the loop never runs and no colour is set.
            while (Time.time - startTime < time) {
                var ellapsedTime = Time.time - startTime;
                // The ratio runs from 0 toward 1: 0.5 s into a 2 s span samples the gradient at
                // 0.25.
                var ratio = ellapsedTime / time;
                this.GetComponent<Renderer>().material.color = colorRange.Evaluate(ratio);
                yield return null;
            }
            // Destroy(this) removes only this component, not the game object.
            if(destroyWhenFinished)
                Destroy(this);
        }
    }
}
