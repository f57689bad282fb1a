/*
 * Drives a door between two rooms: ConnectTo pairs two doors and a corridor in both directions and
 * unblocks them, after which FixedUpdate animates the door each physics step. currentOpen counts
 * seconds up toward openTime while opening and back down to zero while closing. On reaching either
 * end it is parked at a float.MaxValue or float.MinValue sentinel, so the one-time work
 * (refreshing pathfinding, or unloading the far room) runs once per cycle. Open and Close set the
 * direction and play sounds, and Open may ask Level_Controller to load the connected room. Blocked
 * doors can show a closed signal, and SetIfBlocked keeps only blocked_Door for them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnExt;

public abstract class Door_Controller : MonoBehaviour {
	[System.Serializable]
	public class DistanceOpening {
		public bool enabled;
		public float distance = 5f;
		public int opener = new [] { 9 }.CreateMask().value;
	}

	public GameObject[] possible_Rooms = new GameObject[0];
	public GameObject[] possible_Hallways = new GameObject[0];

	public bool forceRoom;

	public Enemy_Insertor_Room[] invalidInsertorsIfBlocked;

	protected float openTime = 0.2f;
	public float openHeight = 5f;

	protected bool isOpening;
	/// <summary>
	/// Seconds of opening progress, from 0 up to openTime; float.MaxValue marks a fully opened door
	/// whose arrival was handled, float.MinValue a fully closed one.
	/// </summary>
	protected float currentOpen;

	public GameObject door, door_Frame, blocked_Door;
	public float openOffset;


	public bool isBlocked = true;

	public PathFinding_Node pathfFindingNode;
	public Room_Controller room;

	public Corridor_Controller corridor;

	[SerializeField] private DistanceOpening openDistance = new DistanceOpening();

	public Door_Controller connectsTo;

	[SerializeField]
	MarkerContainer signalOpenPrefab;
	MarkerContainer markers;

	[SerializeField] GameObject signalClosedPrefab;
	GameObject closedSignal;

	bool locked;

	public abstract Vector3 MinimapPosition { get; }
	public abstract Quaternion MinimapRotation { get; }

	/// <summary>
	/// Falls back to the owning room's list when this door's own array is null or empty;
	/// GetHallways follows the same rule.
	/// </summary>
	public GameObject[] PossibleRooms {
		get {
			return possible_Rooms == null || possible_Rooms.Length <= 0
				? room.possibleRooms
				: possible_Rooms;
		}
	}

	public GameObject[] GetHallways() {
		if (possible_Hallways != null && possible_Hallways.Length > 0) {
			return possible_Hallways;
		}
		return room.possibleHallways;
	}

	/// <summary>
	/// Returns the entries of otherHallways that are also in this door's list, in otherHallways
	/// order; a prefab listed twice in either array is added once per matching pair, and no match
	/// gives an empty array.
	/// </summary>
	public GameObject[] GetOverlappingHallways(GameObject[] otherHallways) {
		var overlaps = new List<GameObject>();
		var myHallways = GetHallways();
		foreach (var otherHallway in otherHallways) {
			foreach (var myHallway in myHallways) {
				if (otherHallway == myHallway) {
					overlaps.Add(otherHallway);
				}
			}
		}
		if (overlaps.Count > 0) {
			return overlaps.ToArray();
		}
		return new GameObject[0];
	}

	public bool IsOpen { get { return isOpening || currentOpen > 0.25f; } }
	public bool IsConnected { get { return connectsTo != null; } }
	public bool HasMarker { get { return signalOpenPrefab != null; } }

	/// <summary>
	/// Does nothing without an open-signal prefab; otherwise the marker container is created on
	/// first use.
	/// </summary>
	public void AddMarker(Level_Controller.InterestMarker mark) {
		if (!HasMarker) {
			return;
		}
		if (markers == null) {
			InstantiateOpenSignal();
		}
		markers.AddMarker(mark);
	}

	public void RemoveMarker(Level_Controller.InterestMarker mark) {
		markers.RemoveMarker(mark);
	}

	public bool Locked {
		get { return locked; }
		private set { locked = value; }
	}

	public bool OpenByDistance {
		get { return openDistance.enabled; }
	}

	public float OpenDistance {
		get {
			if (!OpenByDistance) {
				throw new System.InvalidOperationException("Door does not open by distance");
			}
			return openDistance.distance;
		}
	}
	/// <summary>
	/// 1.5 times the open distance gives hysteresis: with distance 5 the door opens when an opener
	/// is within 5 units but only closes once none is within 7.5, so it stays open in between.
	/// </summary>
	public float CloseDistance {
		get {
			if (!OpenByDistance) {
				throw new System.InvalidOperationException("Door does not close by distance");
			}
			return openDistance.distance*1.5f;
		}
	}
	public LayerMask Opener {
		get {
			if (!OpenByDistance) {
				throw new System.InvalidOperationException("Door does not close by distance");
			}
			return new LayerMask { value = openDistance.opener };
		}
	}
	
	/// <summary>
	/// A locked door is refused. The short-circuiting &amp;&amp; keeps OpenDistance and Opener,
	/// which throw when distance opening is off, from being read in room mode, where the door opens
	/// while its room is current.
	/// </summary>
	public bool OpeningAllowed {
		get {
			if (Locked) {
				return false;
			}
			return (OpenByDistance && Physics.CheckSphere(door.transform.position, OpenDistance, Opener))
					|| (!OpenByDistance && room.Current);
		}
	}
	/// <summary>
	/// Mirror of OpeningAllowed, except that a locked door is allowed to close.
	/// </summary>
	public bool ClosingAllowed {
		get {
			return Locked
					|| (OpenByDistance && !Physics.CheckSphere(door.transform.position, CloseDistance, Opener))
					|| (!OpenByDistance && !room.Current);
		}
	}

	/// <summary>
	/// Not clamped, so it is huge or hugely negative while currentOpen holds a sentinel;
	/// DoOpenClose clamps its own copy.
	/// </summary>
	public float OpenRatio { get { return currentOpen / openTime; } }

	/// <summary>
	/// Links both doors and the corridor in both directions, then unblocks both sides, which swaps
	/// their closed signals for open markers.
	/// </summary>
	public void ConnectTo(Door_Controller otherDoor, Corridor_Controller corridor) {
		connectsTo = otherDoor;
		this.corridor = corridor;

		otherDoor.connectsTo = this;
		otherDoor.corridor = corridor;

		corridor.from = this;
		corridor.to = otherDoor;

		SetUnblocked();
		otherDoor.SetUnblocked();
	}

	public void SetUnblocked() {
		isBlocked = false;
		if (markers == null && signalOpenPrefab != null) {
			InstantiateOpenSignal();
		}
		DeleteClosedSignal();
	}

	public void SetBlocked() {
		isBlocked = true;
		if (signalClosedPrefab != null) {
			InstantiateClosedSignal();
		}
	}

	void InstantiateOpenSignal() {
		if (markers != null) {
			return;
		}
		var r = door_Frame.transform.rotation;
		// The frame's yaw turned by 180 degrees, so the signal faces the opposite way from the
		// frame.
		var n = Quaternion.Euler(r.eulerAngles - new Vector3(0, 180f, 0f));
		markers = (MarkerContainer) Instantiate(signalOpenPrefab, door_Frame.transform.position, n);
		markers.transform.parent = transform;
		if (closedSignal != null) {
			Destroy(closedSignal);
			closedSignal = null;
		}
	}

	void DeleteClosedSignal() {
		if (closedSignal != null) {
			Destroy(closedSignal);
		}
	}

	/// <summary>
	/// Skipped when a closed signal already exists or the frame was destroyed by SetIfBlocked;
	/// creating it destroys the open markers, just as InstantiateOpenSignal destroys the closed
	/// signal.
	/// </summary>
	void InstantiateClosedSignal() {
		if (closedSignal != null || door_Frame == null) {
			return;
		}
		var r = door_Frame.transform.rotation;
		var n = Quaternion.Euler(r.eulerAngles - new Vector3(0, 180f, 0f));
		closedSignal = (GameObject) Instantiate(signalClosedPrefab, door_Frame.transform.position, n);
		closedSignal.transform.parent = transform;
		if (markers != null) {
			Destroy(markers.gameObject);
			markers = null;
		}
	}

	public void Lock() {
		if (!Locked) {
			Locked = true;
		}
	}
	public void Unlock() {
		if (Locked) {
			Locked = false;
		}
	}

	public void Open() {
		if (!Locked) {
			isOpening = true;
			// The clip restarts unless the open clip is already playing on a door more than 0.2
			// open, so repeated Open calls mid-swing leave it running. originalsourcevolume starts
			// at -1 and is captured once, so the volume is scaled from the authored value rather
			// than compounded.
			if (source) {
				if (source.clip != openClip || !source.isPlaying || currentOpen <= 0.2f) {
					if (originalsourcevolume < 0) { originalsourcevolume = source.volume; }
					source.volume = MainAudioController.BaseSoundVolume * originalsourcevolume;
					source.clip = openClip;
					source.Play();
				}
			}

			// Only when starting from closed (0 or the MinValue sentinel): reset the count, mark
			// the room for a pathfinding rebuild, and load the connected room if this door's room
			// is nearer the current room, e.g. distances 0 and 1 load the far side. Reads
			// connectsTo, so the door must be connected.
			if (currentOpen < 1e-05f) {
				currentOpen = 0f;
				room.hasPathed = false;
				int neededForward = room.DistanceToCurrentRoom;
				int neededBackward = connectsTo.room.DistanceToCurrentRoom;
				if (neededForward < neededBackward) {
					Level_Controller._instance.LoadRoom(connectsTo.room, this);
				}
			}
		}
	}
	public void Close() {
		isOpening = false;
		if (source) {
			if (source.clip != closeClip || !source.isPlaying || currentOpen >= 0.8f) {
				if (originalsourcevolume < 0) { originalsourcevolume = source.volume; }
				source.volume = MainAudioController.BaseSoundVolume * originalsourcevolume;
				source.clip = closeClip;
				source.Play();
			}
		}
		// Pulls the MaxValue sentinel back to openTime so the countdown starts from fully open.
		if (currentOpen > openTime) {
			currentOpen = openTime;
		}
	}

	/// <summary>
	/// Keeps one of two visuals: a blocked door loses its door and frame, an unblocked one loses
	/// blocked_Door. DoOpenClose checks door before animating, so a blocked door never moves.
	/// </summary>
	public void SetIfBlocked() {
		if (isBlocked) {
			Destroy(door);
			if (door_Frame) {
				Destroy(door_Frame);
			}
		} else {
			Destroy(blocked_Door);
		}
	}

	/// <summary>
	/// Recurses depth-first, updating each child's node after its own subtree; the object passed in
	/// is not itself updated.
	/// </summary>
	protected void UpdatePathFinding(GameObject ob) {
		foreach (Transform t in ob.transform) {
			UpdatePathFinding(t.gameObject);
			if (t.GetComponent<PathFinding_Node>()) {
				t.GetComponent<PathFinding_Node>().UpdateConnections();
			}
		}
	}

	/// <summary>
	/// Only connected doors animate, since DoOpenClose reads connectsTo.room.
	/// </summary>
	void FixedUpdate() {
		if (IsConnected) {
			DoOpenClose();
		}
	}

	public AudioSource source;
	public AudioClip openClip;
	public AudioClip closeClip;
	float originalsourcevolume = -1f;

	public virtual void DoOpenClose() {
		if (door) {
			if (isOpening) {

				if (currentOpen < openTime) {
					currentOpen += Time.deltaTime;
				} else {
					// Runs once per opening: the room's pathfinding is rebuilt only if Open
					// cleared hasPathed, then the nodes under this door are refreshed.
					if (currentOpen != float.MaxValue) {
						currentOpen = float.MaxValue;
						if (!room.hasPathed) {
							room.CalculatePathFinding(room.gameObject);
							room.hasPathed = true;
						}
						UpdatePathFinding(gameObject);
					}
				}

			} else {

				if (currentOpen > 0f) {
					currentOpen -= Time.deltaTime;
				} else {
					// Runs once per closing: unloads the far room only when this side is nearer
					// the current room, the counterpart of the load in Open.
					if (currentOpen != float.MinValue) {
						currentOpen = float.MinValue;

						int neededForward = room.DistanceToCurrentRoom;
						int neededBackward = connectsTo.room.DistanceToCurrentRoom;
						if (neededForward < neededBackward) {
							Level_Controller._instance.UnloadRoom(connectsTo.room, this);
						}
					}
				}

			}

			// Example: openTime 0.2, currentOpen 0.1 and openHeight 5 place the door at 2.5 minus
			// openOffset; the sentinels clamp to 0 or 1.
			float perc = currentOpen / openTime;
			perc = Mathf.Clamp01(perc);

			var p = door.transform.localPosition;
			p.y = (openHeight * perc) - openOffset;
			door.transform.localPosition = p;
		}
	}

	/// <summary>
	/// Appends each node to the other's connections; calling it twice adds duplicate links.
	/// </summary>
	public void ConnectPathfinding() {
		if (connectsTo && connectsTo != null) {
			if (pathfFindingNode || pathfFindingNode != null) {

				var p = new List<PathFinding_Node>(pathfFindingNode.connections);
				p.Add(connectsTo.pathfFindingNode);
				pathfFindingNode.connections = p.ToArray();
				if (connectsTo.pathfFindingNode && connectsTo.pathfFindingNode != null) {
					p = new List<PathFinding_Node>(connectsTo.pathfFindingNode.connections);
					p.Add(pathfFindingNode);
					connectsTo.pathfFindingNode.connections = p.ToArray();
				}

			}
		}
	}

	/// <summary>
	/// Clears every connection of this door's node, not just the link across, and strips this node
	/// from the other side's list.
	/// </summary>
	public void DisconnectPathfinding() {
		if (connectsTo && connectsTo != null) {
			if (pathfFindingNode || pathfFindingNode != null) {

				pathfFindingNode.connections = new PathFinding_Node[0];
				var p = new List<PathFinding_Node>();
				if (connectsTo.pathfFindingNode && connectsTo.pathfFindingNode != null) {
					for (int i = 0; i < connectsTo.pathfFindingNode.connections.Length; i++) {
						if (connectsTo.pathfFindingNode.connections[i] != pathfFindingNode) {
							p.Add(connectsTo.pathfFindingNode.connections[i]);
						}
					}
					connectsTo.pathfFindingNode.connections = p.ToArray();
				}

			}
		}
	}

	void OnDrawGizmos() {
		if (connectsTo) {
			Gizmos.color = Color.red;
			Gizmos.DrawLine(transform.position, connectsTo.transform.position);
		}
		DrawGizmos();
	}

	/// <summary>
	/// Hook for subclasses to draw extra gizmos after the connection line.
	/// </summary>
	protected virtual void DrawGizmos() { }
}
