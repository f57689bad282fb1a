/*
 * Runs one room on a circular, multi-level layout: a position with a slot X around the circle and
 * a level Y, plus doors whose reference positions follow that position. Other rooms are matched to
 * a door by the slot and level the door looks toward, and rooms on other levels are compared by Y
 * ranges. When the player enters, the room becomes the level's current room and remembers the one
 * it replaced. InterpolateRoomConfigs is then called each frame to cross-fade lights, fog, ambient
 * colour and camera background from the old room to the new one over roomChangeTime seconds.
 */
using UnityEngine;
using System.Linq;
using GameFlow;

namespace GameFlow.Level3
{
	[RequireComponent(typeof(Collider))]
	public class RadialRoom_Controller : Room_Controller
	{
		[SerializeField]
		private int height = 1;
		/// <summary>
		/// Each read casts the base door list and builds a new array.
		/// </summary>
		public RadialDoor_Controller[] Doors { get { return doors.Cast<RadialDoor_Controller>().ToArray(); } }
		public int Height { get { return height; } }

		/// <summary>
		/// Spread between the highest and lowest door Height, e.g. doors at heights 0, 2 and 1 give
		/// 2 - 0 = 2.
		/// </summary>
		public int MaxGait
		{
			get
			{
				int min = int.MaxValue;
				int max = 0;
				for (int c = 0; c < Doors.Length; c++)
				{
					var door = Doors[c];
					if (door.Height < min)
						min = door.Height;
					if (door.Height > max)
						max = door.Height;
				}
				return max - min;
			}
		}

		private RadialPosition position;
		public RadialPosition Position
		{
			get
			{
				return position;
			}
			// Stores a copy of the given value and pushes it to every door, so door look positions
			// stay in step after rotations.
			private set
			{
				position = new RadialPosition(value.X, value.Y);
				foreach (var door in Doors)
					door.SetRefPosition(position);
			}
		}

		/// <summary>
		/// Shared by all rooms: seconds for a full fade in or out.
		/// </summary>
		private static float roomChangeTime = 3f;
		public static RadialRoom_Controller BuildRoom(RadialRoom_Controller prefab, RadialPosition pos, int difficulty)
		{
			var room = Instantiate<RadialRoom_Controller>(prefab);
			// Position is set before Configure, so the doors already have their reference position
			// when the room is configured.
			room.Position = pos;
			room.Configure(difficulty);
			return room;
		}

		public bool CanConnectTo(RadialPosition pos)
		{
			Debug.Log("Checking doors of room " + this + " (" + Doors.Length + ") against " + pos, gameObject);
			return GetDoorLookingTo(pos) != null;
		}

		/// <summary>
		/// Returns the first door whose LookPosition matches both X and Y, or null when none does.
		/// </summary>
		public RadialDoor_Controller GetDoorLookingTo(RadialPosition pos)
		{
			RadialPosition door;

			foreach (var radialDoor in Doors)
			{
				door = radialDoor.LookPosition;
				if (door.X == pos.X && door.Y == pos.Y)
					return radialDoor;
			}

			return null;
		}

		public void RotateClockwise()
		{
			Position = Position.ClockRotation;
		}

		public void RotateCounterClockwise()
		{
			Position = Position.CounterClockRotation;
		}

		/// <summary>
		/// Empty: a radial room keeps its own position when a neighbour asks it to place itself
		/// against a door.
		/// </summary>
		public override void Place(Door_Controller referenceDoor)
		{
		}

		/// <summary>
		/// For each door with a corridor, the corridor is shown and the room on the far side places
		/// itself against this door.
		/// </summary>
		protected override void PlaceCorridors()
		{
			foreach (var door in doors)
			{
				if (door.corridor != null)
				{
					door.corridor.gameObject.SetActive(true);
					door.connectsTo.room.Place(door);
				}
			}
		}

		private float currentRatio;
		public float CurrentRatio
		{
			get
			{
				return currentRatio;
			}
			// Clamped to 0..1 before it reaches SetLights.
			private set
			{
				currentRatio = Mathf.Clamp01(value);
				SetLights(currentRatio);
			}
		}

		private float playerTimeInRoom;

		/// <summary>
		/// Interpolate the current room config
		/// </summary>
		public void InterpolateRoomConfigs()
		{
			if (playerTimeInRoom < roomChangeTime)
			{
				playerTimeInRoom += Time.deltaTime;
				CurrentRatio = playerTimeInRoom / roomChangeTime;
				// The skybox changes once, at the frame the fade completes, and only if this room
				// has one.
				if (playerTimeInRoom >= roomChangeTime && skybox != null)
					RenderSettings.skybox = skybox;

				// With no previous room there is nothing to blend from, so the settings are
				// applied directly.
				if (prevCurrent == null)
				{
					RenderSettings.fogColor = fogColor;
					CameraController.GameCamera.backgroundColor = fogColor;
					RenderSettings.fogDensity = fogDensity;
					RenderSettings.ambientLight = ambientColor;
				}
			}
			if (prevCurrent != null)
			{
				prevCurrent.playerTimeInRoom -= Time.deltaTime;
				prevCurrent.CurrentRatio = prevCurrent.playerTimeInRoom / roomChangeTime;
				if (prevCurrent.playerTimeInRoom < 0)
				{
					prevCurrent = null;
					RenderSettings.fogColor = fogColor;
					CameraController.GameCamera.backgroundColor = fogColor;
					RenderSettings.fogDensity = fogDensity;
					RenderSettings.ambientLight = ambientColor;
				}
				else
				{
					var ratio = CurrentRatio;
					RenderSettings.fogColor = Color.Lerp(prevCurrent.fogColor, fogColor, ratio);
					CameraController.GameCamera.backgroundColor = Color.Lerp(prevCurrent.fogColor, fogColor, ratio);
					RenderSettings.fogDensity = Mathf.Lerp(prevCurrent.fogDensity, fogDensity, ratio);
					RenderSettings.ambientLight = Color.Lerp(prevCurrent.ambientColor, ambientColor, ratio);
				}
			}
		}

		private RadialRoom_Controller prevCurrent;
		private void OnTriggerEnter(Collider other)
		{
			var player = other.GetComponent<Player_CharacterController>();
			if (player != null)
			{
				if (Level_Controller.CurrentRoom != null && Level_Controller.CurrentRoom != this)
					prevCurrent = (RadialRoom_Controller)Level_Controller.CurrentRoom;
				Level_Controller.CurrentRoom = this;
				Debug.Log("Preparing current room", gameObject);
			}
			else
			{
				var enemy = other.GetComponent<Enemy_CharacterController>();
				// Enemies still parented to a room are moved into this one.
				if (enemy != null && enemy.transform.parent && enemy.transform.parent.GetComponent<Room_Controller>() != null)
					enemy.transform.parent = transform;
			}
		}

		public override int CalculateHeightDistance(Room_Controller otherRoom)
		{
			if (!(otherRoom is RadialRoom_Controller))
				throw new System.InvalidOperationException("Cannot calculate distance to incompatible room type.");

			RadialRoom_Controller room = (RadialRoom_Controller)otherRoom;
			// Positive when the other room sits on a higher level.
			return room.Position.Y - Position.Y;
		}

		public override int CalculateHeightDistance(Door_Controller otherDoor)
		{
			if (!(otherDoor is RadialDoor_Controller))
				throw new System.InvalidOperationException("Cannot calculate distance to incompatible door type.");

			RadialDoor_Controller door = (RadialDoor_Controller)otherDoor;
			return door.Position.Y - Position.Y;
		}

		public override bool OverlapsInHeight(Room_Controller otherRoom)
		{
			if (!(otherRoom is RadialRoom_Controller))
				throw new System.InvalidOperationException("Cannot calculate distance to incompatible room type.");

			RadialRoom_Controller room = (RadialRoom_Controller)otherRoom;
			// Levels are half-open ranges [Y, Y + Height). A room at Y 2 with Height 2 covers 2
			// and 3, so it overlaps a room starting at 3 but not one starting at 4.
			return Position.Y <= room.Position.Y && room.Position.Y < Position.Y + Height || room.Position.Y <= Position.Y && Position.Y < room.Position.Y + room.Height;
		}

		public override Vector3 MinimapPosition
		{
			get
			{
				// Each X step is 120 degrees, so three slots fill a circle; the value is converted
				// to radians for Cos/Sin.
				float angle = (-90 + Position.X * -120) * Mathf.Deg2Rad;
				// X 0 gives -90 degrees, the point (0, y, -1). The height is placed at the middle
				// of the room's levels, e.g. Y 4 and Height 1 give 4.5.
				return new Vector3(Mathf.Cos(angle), Position.Y + Height / 2f, Mathf.Sin(angle));
			}
		}

		public override Quaternion MinimapRotation
		{
			get
			{
				// Same 120-degree step per slot, without the -90 offset used for the position.
				return Quaternion.Euler(0, Position.X * -120, 0);	
			}
		}
	}
}
