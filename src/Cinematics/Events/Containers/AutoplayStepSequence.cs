/*
 * Runs the inherited step sequence from Unity's Start when autoplay is set.
 */
using UnityEngine;

namespace Cinematics.Events.Containers
{
    /// <summary>
    /// Runs a StepSequence behaviour on Start.
    /// </summary>
    [AddComponentMenu("Heart&Slash/Sequence/Sequence: AutoPlay Step sequence")]
    class AutoplayStepSequence : StepSequence
    {
        public bool oneShot = true;
        public bool autoplay = true;
        bool playedOnce = false;
        void Start()
        {
            if (autoplay)
            {
                // Unity calls Start once per component, so playedOnce only matters if Start is
                // called again. With oneShot false it is ignored.
                if (!playedOnce || !oneShot)
                {
                    Run();
                    playedOnce = true;
                }
            }
        }

    }
}
