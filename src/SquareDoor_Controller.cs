using UnityEngine;

/// <summary>
/// A door of a SquareRoom_Controller. It sits on one face of one of its room's cells (cell_x,
/// cell_y, cell_z in the room's own axes) and leads through that face, in direction, into the next
/// cell of the level grid. Its transform is expected at that face: for a grid of S units, at
/// (cell_x * S, cell_y * S, cell_z * S) plus S / 2 along direction, so two joined doors meet, and
/// turned so its x axis points through the door, the axis its corridor measures the player along.
/// </summary>
public class SquareDoor_Controller : Door_Controller {
	/// <summary>
	/// North is +z, East +x, South -z and West -x, in the room's own axes.
	/// </summary>
	public enum Door_Direction {
		North,
		East,
		South,
		West
	}

	[SerializeField] int cell_x, cell_y, cell_z;
	[SerializeField] Door_Direction direction;

	SquareRoom_Controller Room { get { return (SquareRoom_Controller)room; } }

	/// <summary>
	/// The direction the door would face in the grid in a room turned by rotation; each quarter
	/// turn goes one step back, e.g. Y90 turns North to West.
	/// </summary>
	public Door_Direction GetFacing(SquareRoom_Controller.Room_Rotation rotation) {
		return (Door_Direction)(((int)direction - (int)rotation + 4) % 4);
	}

	/// <summary>
	/// The cell the door would sit in, in the room's own axes turned by rotation, from the room's
	/// own cell.
	/// </summary>
	public (int x, int y, int z) GetOffset(SquareRoom_Controller.Room_Rotation rotation) {
		var turned = SquareRoom_Controller.Turn(cell_x, cell_z, rotation);
		return (turned.x, cell_y, turned.z);
	}

	public Door_Direction Facing { get { return GetFacing(Room.room_rotation); } }

	/// <summary>
	/// The grid cell the door sits in.
	/// </summary>
	public (int x, int y, int z) Cell {
		get {
			var offset = GetOffset(Room.room_rotation);
			return (Room.cell_x + offset.x, Room.cell_y + offset.y, Room.cell_z + offset.z);
		}
	}

	/// <summary>
	/// The grid cell the door leads into.
	/// </summary>
	public (int x, int y, int z) Target {
		get {
			var step = Step(Facing);
			var cell = Cell;
			return (cell.x + step.x, cell.y, cell.z + step.z);
		}
	}

	public static (int x, int z) Step(Door_Direction direction) {
		switch (direction) {
			case Door_Direction.North: return (0, 1);
			case Door_Direction.East: return (1, 0);
			case Door_Direction.South: return (0, -1);
			default: return (-1, 0);
		}
	}

	public static Door_Direction Opposite(Door_Direction direction) {
		return (Door_Direction)(((int)direction + 2) % 4);
	}

	/// <summary>
	/// On the face between its cell and the next, in cells as the room's minimap position is.
	/// </summary>
	public override Vector3 MinimapPosition {
		get {
			var cell = Cell;
			var step = Step(Facing);
			return new Vector3(cell.x + step.x * 0.5f, cell.y, cell.z + step.z * 0.5f);
		}
	}

	public override Quaternion MinimapRotation {
		get { return Quaternion.Euler(0, (int)Facing * 90, 0); }
	}
}
