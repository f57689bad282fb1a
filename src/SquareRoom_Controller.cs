using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A room of a cubic level. It fills a box of width x height x depth cells of the level grid
/// (Level_Controller.rooms), counted from its own cell (0, 0, 0) along its local x, y and z before
/// it is turned. LevelGenerator places it by that cell and a turn; Level_Controller then moves
/// it to room_position and turns it by room_rotation.
/// </summary>
public class SquareRoom_Controller : Room_Controller
{
    /// <summary>
    /// Quarter turns about the vertical axis, counter-clockwise seen from above: Y90 turns the
    /// room's north (+z) to west (-x), which is an eulerAngles.y of 270.
    /// </summary>
    public enum Room_Rotation
    {
        Y0,
        Y90,
        Y180,
        Y270
    }

    [SerializeField]
    private int width = 1;
    [SerializeField]
    private int height = 1;
    [SerializeField]
    private int depth = 1;

    [HideInInspector]
    public float room_position_x, room_position_y, room_position_z;
    [HideInInspector]
    public Room_Rotation room_rotation;

    /// <summary>
    /// The grid cell holding the room's own cell (0, 0, 0).
    /// </summary>
    [HideInInspector]
    public int cell_x, cell_y, cell_z;

    /// <summary>
    /// Every grid cell the room fills where it stands now.
    /// </summary>
    public IEnumerable<(int x, int y, int z)> Cells
    {
        get { return GetCells(cell_x, cell_y, cell_z, room_rotation); }
    }

    /// <summary>
    /// The cells the room would fill with its own cell at (x, y, z), turned by rotation.
    /// </summary>
    public IEnumerable<(int x, int y, int z)> GetCells(int x, int y, int z, Room_Rotation rotation)
    {
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                for (int k = 0; k < depth; k++)
                {
                    var turned = Turn(i, k, rotation);
                    yield return (x + turned.x, y + j, z + turned.z);
                }
            }
        }
    }

    /// <summary>
    /// Sets the room's grid cell and turn, and its world position at cellSize units per cell.
    /// </summary>
    public void Locate(int x, int y, int z, Room_Rotation rotation, float cellSize)
    {
        cell_x = x;
        cell_y = y;
        cell_z = z;
        room_rotation = rotation;
        room_position_x = x * cellSize;
        room_position_y = y * cellSize;
        room_position_z = z * cellSize;
    }

    /// <summary>
    /// Turns a horizontal step in the room's own axes into grid axes, e.g. Y90 turns x 1 into z 1
    /// and z 1 into x -1.
    /// </summary>
    public static (int x, int z) Turn(int x, int z, Room_Rotation rotation)
    {
        switch (rotation)
        {
            case Room_Rotation.Y90:
                return (-z, x);
            case Room_Rotation.Y180:
                return (-x, -z);
            case Room_Rotation.Y270:
                return (z, -x);
            default:
                return (x, z);
        }
    }

    /// <summary>
    /// In cells, as the grid holds the room, so the minimap's copy of the room sits as the room does.
    /// </summary>
    public override Vector3 MinimapPosition
    {
        get { return new Vector3(cell_x, cell_y, cell_z); }
    }

    public override Quaternion MinimapRotation
    {
        get { return Quaternion.Euler(0, (4 - (int)room_rotation) % 4 * 90, 0); }
    }

    /// <summary>
    /// In levels, positive when the other room's lowest level is above this one's.
    /// </summary>
    public override int CalculateHeightDistance(Room_Controller otherRoom)
    {
        if (!(otherRoom is SquareRoom_Controller))
            throw new InvalidOperationException("Cannot calculate distance to incompatible room type.");

        return ((SquareRoom_Controller)otherRoom).cell_y - cell_y;
    }

    public override int CalculateHeightDistance(Door_Controller otherDoor)
    {
        if (!(otherDoor is SquareDoor_Controller))
            throw new InvalidOperationException("Cannot calculate distance to incompatible door type.");

        return ((SquareDoor_Controller)otherDoor).Cell.y - cell_y;
    }

    /// <summary>
    /// True when the two rooms share a level: a room on levels 1 and 2 overlaps one on level 2.
    /// </summary>
    public override bool OverlapsInHeight(Room_Controller otherRoom)
    {
        if (!(otherRoom is SquareRoom_Controller))
            throw new InvalidOperationException("Cannot calculate distance to incompatible room type.");

        SquareRoom_Controller room = (SquareRoom_Controller)otherRoom;
        return cell_y < room.cell_y + room.height && room.cell_y < cell_y + height;
    }
}
