/*
 * Keeps a static set of ascending respawn points and picks which one
 * Player_RespawnPoint.closestRespawn should hold. Every registered point forwards its Update and
 * LateUpdate here. The frameDone flag lets only the first Update call in a frame run selection,
 * and LateUpdate re-arms the flag. Once a respawn is chosen, it is replaced only by a higher point
 * near the grounded player, so the respawn only climbs.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

namespace GameFlow.Level3 {

    public static class AscendingRespawn {

        /// <summary>
        /// The set is shared by every scene; Clear swaps in an empty one.
        /// </summary>
        static HashSet<Player_AscendingRespawnPoint> respawnPoints = new HashSet<Player_AscendingRespawnPoint>();

        static bool frameDone = false;

        public static void Clear () {
            respawnPoints = new HashSet<Player_AscendingRespawnPoint>();
        }

        public static void RegisterRespawnPoint(Player_AscendingRespawnPoint respawn) {
            if(!respawnPoints.Contains(respawn)) {
                respawnPoints.Add(respawn);
            }
        }

        public static void UnregisterRespawnPoint(Player_AscendingRespawnPoint respawn) {
            if(respawnPoints.Contains(respawn)) {
                respawnPoints.Remove(respawn);

                // Removing the point currently in use resets the choice and selects again
                // immediately, so closestRespawn is never left on a removed point.
                if(respawn.transform == Player_RespawnPoint.closestRespawn) {
                    Player_RespawnPoint.closestRespawn = null;
                    Player_RespawnPoint.closestDist = float.MaxValue;
                    SelectRespawn();
                }

            }
        }

        public static void LateUpdate () {
            frameDone = false;
        }

        public static void Update () {
            if(!frameDone) {
                frameDone = true;
                SelectRespawn();
            }
        }

        static void SelectRespawn() {
            if(!Level_Controller.player) {
                return;
            }

            // With no points the choice is cleared. With no current choice any option is taken;
            // otherwise only the current room is searched.
            if (!respawnPoints.Any()) {

                Player_RespawnPoint.closestRespawn = null;
                Player_RespawnPoint.closestDist = float.MaxValue;

            } else if (Player_RespawnPoint.closestRespawn == null) {

                FindAnyOption();

            } else {

                FindBestInRoom();

            }
        }

        static void FindAnyOption() {
            // Points in the current room are preferred. If the current room has none, every
            // registered point is considered.
            var rps = respawnPoints.Where(r => r.Room.Current).OrderBy(r => r.transform.position.y);

            var player = Level_Controller.player;

            if (rps.Any()) {
                FindBestInGroup (rps, player);
            } else {
                FindBestInGroup (respawnPoints, player);
            }

        }

        static void FindBestInRoom() {
            var player = Level_Controller.player;
            // The choice is only re-evaluated while the player stands on ground.
            if (!player.currentState.CheckGround()) {
                return;
            }
            var rps = respawnPoints.Where(r => r.Room.Current).OrderBy(r => r.transform.position.y);

            FindBestInGroup (rps, player);
        }

        static void FindBestInGroup (IEnumerable<Player_AscendingRespawnPoint> respawnsGroup, Player_CharacterController player) {
            float bestDist = float.MaxValue;
            Player_AscendingRespawnPoint bestRespawn = null;
            foreach(var r in respawnsGroup) {
                float rY = r.transform.position.y;
                float playerY = player.transform.position.y;
                float distY = playerY - (rY - 2);

                if(bestRespawn == null || (distY > 0 && distY < bestDist)) {
                    bestRespawn = r;
                    bestDist = distY;
                }
            }
            if(bestRespawn != null) {
                // A replacement must be within 2 units and higher than the current respawn. With
                // the current one at y=5, a candidate at y=10 and the player at y=9.5, distY is
                // 1.5, so the candidate is taken.
                if(!Player_RespawnPoint.closestRespawn || (bestDist < 2 && Player_RespawnPoint.closestRespawn.position.y < bestRespawn.transform.position.y)) {
                    Player_RespawnPoint.closestRespawn = bestRespawn.transform;
                    Player_RespawnPoint.closestDist = bestDist;
                }
            }

        }

    }

}
