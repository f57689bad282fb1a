/*
 * Precomputes all-pairs shortest routes between rooms, so callers can ask for the next room toward
 * a target, the full route, or its length. MapLevel builds a distance matrix from room adjacency
 * and seeds pathMatrix with direct neighbours. It then runs Floyd-Warshall, recording for each
 * pair the first room to step into. RoomPathNode is a separate plain pair of rooms.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameFlow {

    public class RoomPathNode {
        
        public RoomPathNode(Room_Controller to, Room_Controller next) {
            To = to;
            Next = next;
        }
        
        public Room_Controller To { get; private set; }
        public Room_Controller Next { get; private set; }
    }

    class PathMapping {
        private Dictionary<Room_Controller, Dictionary<Room_Controller, Room_Controller>> pathMatrix 
            = new Dictionary<Room_Controller, Dictionary<Room_Controller, Room_Controller>>();

        public PathMapping(IEnumerable<Room_Controller> rooms) {
            MapLevel(rooms);
        }

        /// <summary>
        /// Recursively follows next hops, so the result lists every room after from, up to and
        /// including to. Example: rooms A-B-C in a line give GetPath(A, C) = [B, C]. An unreachable
        /// target and from == to both give an empty list.
        /// </summary>
        public List<Room_Controller> GetPath(Room_Controller from, Room_Controller to) {
            if (from == null) {
                throw new ArgumentNullException("from");
            }
            if (to == null) {
                throw new ArgumentNullException("to");
            }

            Room_Controller next = GetNextInPath(from, to);

            if (next == null) {
                return new List<Room_Controller>();
            }

            List<Room_Controller> result = GetPath(next, to);
            List<Room_Controller> path = new List<Room_Controller>(result.Count + 1);
            path.Add(next);
            path.AddRange(result);

            return path;
        }

        public Room_Controller GetNextInPath(Room_Controller from, Room_Controller to) {
            if (from == null) {
                throw new ArgumentNullException("from");
            }
            if (to == null) {
                throw new ArgumentNullException("to");
            }

            // Returns null when from equals to, or when no route to to was recorded.
            return (from != to && pathMatrix.ContainsKey(from) && pathMatrix[from].ContainsKey(to))
                ? pathMatrix[from][to]
                : null;
        }

        /// <summary>
        /// Counts hops, giving 2 for A to C in the line above and 0 for unreachable pairs.
        /// </summary>
        public int GetDistance(Room_Controller from, Room_Controller to) {
            return GetPath(from, to).Count;
        }

        public void MapLevel(IEnumerable<Room_Controller> rooms) {
            pathMatrix = new Dictionary<Room_Controller, Dictionary<Room_Controller, Room_Controller>>();
            List<Room_Controller> roomsList = rooms.ToList();
            int[,] originalDistances = CreateInitialWeights(roomsList);
            GenerateMatrix(originalDistances, roomsList);
        }

        /// <summary>
        /// Adjacency is tested once per unordered pair and written in both directions.
        /// </summary>
        private int[,] CreateInitialWeights(List<Room_Controller> rooms) {
            int[,] originalDistances = new int[rooms.Count, rooms.Count];
            
            // Create weighted matrix of distances
            for (int i = 0; i < rooms.Count; i++) {
                originalDistances[i, i] = 0;
                for (int j = i + 1; j < rooms.Count; j++) {
                    if (rooms[i].IsAdjacentTo(rooms[j])) {
                        originalDistances[i, j] = 1; //distance is 1 between each node since they're all connected
                        originalDistances[j, i] = 1;

                        SetConnection(rooms[i], rooms[j], rooms[j]); // Update pathMatrix while we're here
                        SetConnection(rooms[j], rooms[i], rooms[i]);
                    } else {
                        // 2^30 - 1, or ~1.07 billion, close enough to ~2.1 billion (int.MaxValue), and allows arithmetic
                        originalDistances[i, j] = int.MaxValue >> 1;
                        originalDistances[j, i] = int.MaxValue >> 1;
                    }
                }
            }
            return originalDistances;
        }

        private void GenerateMatrix(int[,] originalDistances, List<Room_Controller> rooms) {
            int[,] dist = originalDistances;

            // Floyd-Warshall Algorithm to get shortest path
            int numRooms = rooms.Count;
            for (int k = 0; k < numRooms; k++) {
                for (int i = 0; i < numRooms; i++) {
                    for (int j = 0; j < numRooms; j++) {
                        // Unconnected pairs hold 2^30 - 1, so two of them sum to 2^31 - 2, which
                        // still fits in an int and cannot wrap negative.
                        if (dist[j, i] > dist[j, k] + dist[k, i]) {
                            dist[j, i] = dist[j, k] + dist[k, i];

                            // The first hop toward i through k is the first hop toward k, already
                            // recorded because dist[j, k] is finite. k never equals j here, since
                            // dist[j, j] is 0 and the strict test fails.
                            Room_Controller newNextOnPath = GetNextInPath(rooms[j], rooms[k]);
                            SetConnection(rooms[j], rooms[i], newNextOnPath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds or overwrites the next hop, creating the inner map on first use.
        /// </summary>
        private void SetConnection(Room_Controller from, Room_Controller to, Room_Controller next) {
            if (!pathMatrix.ContainsKey(from)) {
                pathMatrix.Add(from, new Dictionary<Room_Controller, Room_Controller>());
            }
            if (pathMatrix[from].ContainsKey(to)) {
                pathMatrix[from][to] = next;
            } else {
                pathMatrix[from].Add(to, next);
            }
        }
    }
}
