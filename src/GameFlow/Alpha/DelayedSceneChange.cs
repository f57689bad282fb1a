/*
 * After StartCountDown, waits timeOut seconds and stops there unless the platform is a demo. On a
 * demo it fades the HUD out while slowing game time, then loads nextLevel.
 */
using System;
using System.Collections;
using UnityEngine;

namespace GameFlow.Alpha
{
    using Camera_GUI.GUI.HUD;
    using Multiplatform;

    public class DelayedSceneChange : MonoBehaviour
    {
        [SerializeField]
        private LevelLoader.Level nextLevel;

        [SerializeField]
        private float timeOut = 40f;

        [SerializeField]
        private float fadeOutTime = 2f;

        #region Public Methods
        public void StartCountDown()
        {
            this.StartCoroutine(this.CountDown());
        }
        #endregion

        #region Private Methods
        private IEnumerator CountDown()
        {
            yield return new WaitForSeconds(this.timeOut);

            if (!Platform.Current.IsDemo)
                yield break;

            HUDFade._instance.SetFadeOut(this.fadeOutTime);

			// Real time is used, so the fade keeps its length even though game time is being
			// slowed.
			float startTime = Time.realtimeSinceStartup;
            float endTime = Time.realtimeSinceStartup + this.fadeOutTime;

			IDisposable timeDisposer = null;
			while(Time.realtimeSinceStartup < endTime)
			{
				var ratio = (Time.realtimeSinceStartup - startTime) / this.fadeOutTime;

				// Disposes the previous warp before applying a new one, so only one time scale is
				// active at a time.
				if(timeDisposer != null)
				{
					timeDisposer.Dispose();
					timeDisposer = null;
				}

				// Scale falls from 1 to 0.25 across the fade; halfway through, a ratio of 0.5
				// gives 1 - 0.375 = 0.625.
				timeDisposer = TimeWrapper.WarpTime(1f - ratio * 0.75f);
				yield return null;
			}

            var loader = FindObjectOfType<LevelLoader>();
            loader.LoadLevel(this.nextLevel);
        }
        #endregion
    }
}
