/*
 * Clears level state on start, then frees memory over several frames before starting the cutscene
 * sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleRx;

namespace Cutscene {
    public class LoadingScene : MonoBehaviour {
        public CutsceneSelector selector;
        
        void Start() {
            Level_Controller.Clear();
            StartCoroutine(FreeMemory());
        }

        IEnumerator FreeMemory() {
            System.GC.Collect();
            // Waits one frame per check until Resources.UnloadUnusedAssets finishes, with garbage
            // collection before and after, so DoSequence runs only after the unload completes.
            var asyncOp = Resources.UnloadUnusedAssets();
            do {
                yield return null;
                Debug.Log("Unload progress: " + asyncOp.progress);
            } while(!asyncOp.isDone);
            System.GC.Collect();
            selector.DoSequence ();
        }
    }
}
