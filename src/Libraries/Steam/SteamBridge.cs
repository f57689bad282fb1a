using JobWorker;
using UnityEngine;

namespace Libraries.Steam
{
    /// <summary>
    /// The game's link to the Steam client, loaded from Resources and run as the first start-up
    /// job. Beginning the job brings up the SteamManager on this object, which stays alive across
    /// level loads; the job is finished at once, whether the client answered or not.
    /// </summary>
    public class SteamBridge : MonoBehaviour, IJob
    {
        private bool finished = false;

        public void Begin()
        {
            DontDestroyOnLoad(this.gameObject);
            if (GetComponent<SteamManager>() == null)
            {
                this.gameObject.AddComponent<SteamManager>();
            }

            if (SteamManager.Initialized)
            {
                Debug.Log("Steam client ready");
            }
            else
            {
                // Without the client the game runs on: no Steam language, achievements or stats.
                Debug.Log("Steam client not available; running without Steam");
            }
            this.finished = true;
        }

        public bool Step()
        {
            return this.finished;
        }

        public bool Finished
        {
            get
            {
                return this.finished;
            }
        }
    }
}
