using System.Collections.Generic;

namespace GameFlow {

    /// <summary>
    /// The grid of a cubic level: which room fills each cell. A room fills every cell of its box,
    /// so one room may stand in many cells; a cell holds at most one room.
    /// </summary>
    public class RoomsMatrix {
        private readonly Dictionary<(int x, int y, int z), SquareRoom_Controller> cells
            = new Dictionary<(int x, int y, int z), SquareRoom_Controller>();

        public bool IsFree(IEnumerable<(int x, int y, int z)> roomCells) {
            foreach (var cell in roomCells) {
                if (cells.ContainsKey(cell)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Puts the room in every cell it fills where it stands now.
        /// </summary>
        public void Add(SquareRoom_Controller room) {
            foreach (var cell in room.Cells) {
                cells[cell] = room;
            }
        }

        public void Clear() {
            cells.Clear();
        }
    }
}
