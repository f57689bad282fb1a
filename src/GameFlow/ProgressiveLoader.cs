/*
 * Queues corridors to open or close and applies them one per Step call, so the rooms they join
 * change gradually across calls. A corridor sits in at most one queue, and queuing it for the
 * opposite action moves it. Step reports true once, on the first idle call after at least one
 * corridor was opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace GameFlow {
    public class ProgressiveLoader {
        #region Fields

        private bool roomsAdded;
        private List<Corridor_Controller> pendingOpen = new List<Corridor_Controller>();
        private List<Corridor_Controller> pendingClose = new List<Corridor_Controller>();

        #endregion Fields

        #region Methods

        public void OpenCorridor(Corridor_Controller corridor) {
            if (pendingOpen.Contains(corridor)) {
                return;
            }
            if (pendingClose.Contains(corridor)) {
                pendingClose.Remove(corridor);
            }
            pendingOpen.Add(corridor);
        }
        
        public void CloseCorridor(Corridor_Controller corridor) {
            if (pendingClose.Contains(corridor)) {
                return;
            }
            if (pendingOpen.Contains(corridor)) {
                pendingOpen.Remove(corridor);
            }
            pendingClose.Add(corridor);
        }

        /// <summary>
        /// Opens run before closes. Example: open A, open B, close C gives Step results false,
        /// false, false, then true, then false until more is queued. A batch of only closes never
        /// returns true.
        /// </summary>
        public bool Step() {
            if (pendingOpen.Any()) {
                Corridor_Controller corridor = pendingOpen[0];
                pendingOpen.RemoveAt(0);
                corridor.from.Open();
                corridor.to.Open();
                roomsAdded = true;
            } else if (pendingClose.Any()) {
                Corridor_Controller corridor = pendingClose[0];
                pendingClose.RemoveAt(0);
                corridor.from.Close();
                corridor.to.Close();
            } else if (roomsAdded) {
                roomsAdded = false;
                return true;
            }

            return false;
        }

        #endregion Methods
    }
}
