/*
 * Doors placed on a radial grid of three columns, addressed by RadialPosition with X wrapping
 * modulo 3 and Y unbounded. A door's position is a reference position raised by its serialized
 * height. LookPosition is one column around in the door's look direction. On the minimap, a door
 * sits midway between its room and the connected room.
 */
using UnityEngine;

namespace GameFlow.Level3 {
    public class RadialDoor_Controller : Door_Controller {

        [SerializeField]
        int height;

        /// <summary>
        /// Not serialized, so it stays null until SetRefPosition runs. Position and LookPosition
        /// need that call first.
        /// </summary>
        RadialPosition position;

        [SerializeField]
        RadialDirection lookDir;

        public int Height {
            get {
                return height;
            }
        }

        public RadialRoom_Controller Room {
            get {
                return room as RadialRoom_Controller;
            }
        }

        public RadialPosition Position {
            get {
                return position;
            }
        }

        public RadialPosition LookPosition {
            get {
                return Position.GetRotated(LookDir);
            }
        }

        public RadialDirection LookDir {
            get {
                return lookDir;
            }
        }

        public void SetRefPosition (RadialPosition pos) {
            // For example, reference (2, 5) with height 3 gives (2, 8).
            position = new RadialPosition(pos.X, pos.Y + height);
        }

        public override Vector3 MinimapPosition {
            get {
                // This is the midpoint between the two rooms' minimap positions.
                return room.MinimapPosition + (connectsTo.room.MinimapPosition - room.MinimapPosition) * 0.5f;
            }
        }

        public override Quaternion MinimapRotation {
            get {
                // Points from the connected room toward this door's own room.
                Vector3 lookDir = (room.MinimapPosition - connectsTo.room.MinimapPosition).normalized;
                return Quaternion.LookRotation(lookDir);
            }
        }

    }

    [System.Serializable]
    public class RadialPosition {

        [SerializeField]
        int x;

        [SerializeField]
        int y;

        public RadialPosition(int x, int y) {
            // C# % keeps the dividend's sign, so -1 % 3 is -1; adding 3 gives 2. Clockwise from
            // X=2 wraps to 0.
            this.x = x % 3;
            if(this.x < 0) {
                this.x += 3;
            }
            this.y = y;
        }

        public int X {
            get {
                return x;
            }
        }

        public int Y {
            get {
                return y;
            }
        }

        public RadialPosition ClockRotation {
            get {
                return new RadialPosition(X + 1, Y);
            }
        }

        public RadialPosition CounterClockRotation {
            get {
                return new RadialPosition(X - 1, Y);
            }
        }

        public RadialPosition Upper {
            get {
                return new RadialPosition(X, Y + 1);
            }
        }

        public RadialPosition Lower {
            get {
                return new RadialPosition(X, Y - 1);
            }
        }

        public RadialPosition GetRotated (RadialDirection rotation) {
            switch (rotation) {
                case RadialDirection.Clock:
                    return ClockRotation;
                case RadialDirection.CounterClock:
                    return CounterClockRotation;
                default:
                    throw new System.InvalidOperationException("Unknown radial direction '" + rotation + "'");
            }
        }

        public override string ToString () {
            return "(" + X + ", " + Y + ")";
        }
    }

}
