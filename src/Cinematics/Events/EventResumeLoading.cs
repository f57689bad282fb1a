/*
 * Timed event that checks once per frame until the level loader reports the next level available,
 * then resumes the load and completes with success.
 */
using System.Collections;
using UnityEngine;

namespace Cinematics.Events
{
    /// <summary>
    /// Final event in a series of events that loads a new level additively and suspends activation/maximum progress at 90% until now.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Takes/Event: ResumeLoading")]
    public class EventResumeLoading : TimedEventBehaviour
    {
        LevelLoader levelLoader;

        /// <summary>
        /// Finds the scene's LevelLoader lazily and caches it; the search repeats on every access
        /// while the cached value is null, which in Unity also covers a destroyed loader.
        /// </summary>
        LevelLoader LevelLoader
        {
            get
            {
                if (levelLoader == null)
                    levelLoader = Object.FindObjectOfType<LevelLoader>();

                return levelLoader;
            }
        }

        public override bool RunIfSkipping
        {
            get { return true; }
        }

        protected override void Execute()
        {
            StartCoroutine(Execution());
        }

        /// <summary>
        /// Skipping does nothing here, so an Execution that has already started keeps polling until
        /// the level is ready.
        /// </summary>
        protected override void DoSkip()
        {
        }

        IEnumerator Execution()
        {
            bool complete = false;
            while (!complete)
            {
                if (LevelLoader.IsNextLevelAvailable)
                {
                    complete = true;
                    LevelLoader.ResumeLoad();
                    Complete(Sequences.TerminationState.Success);
                }
                else
                {
                    yield return null;
                }
            }
        }
    }
}
