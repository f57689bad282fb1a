/*
 * Opens and closes a two-leaf door. While in motion, currentOpen moves by deltaTime within [0,
 * openTime], and the upper leaf rises while the lower leaf sinks from their starting heights by
 * curve-scaled amounts. Reaching fully open runs the room's path calculation once and updates
 * pathfinding. Reaching fully closed unloads the connected room when that room is farther from the
 * current room than this door's room.
 */
using UnityEngine;

public class Boss1_1_Door : SquareDoor_Controller 
{
	public Transform upDoor;
	public float upAmount;
	public float downAmount;
	public Transform downDoor;
	
	public AnimationCurve openCurve;
	
	private float originalUpY;
	private float originalDownY;
	
	private void Start()
	{
		// Resting heights captured once; all later offsets are relative to them.
		originalUpY = upDoor.transform.localPosition.y;
		originalDownY = downDoor.transform.localPosition.y;
	}
	
	public override void DoOpenClose()
	{
		bool animeUp = false;
		
		if (isOpening)
		{
			if (currentOpen < openTime)
			{
				currentOpen += Time.deltaTime;
				
				if (currentOpen >= openTime)
				{
					currentOpen = openTime;
					
					if(!room.hasPathed){
						room.CalculatePathFinding(room.gameObject);
						room.hasPathed = true;
					}
					
					UpdatePathFinding(gameObject);
				}
				
				// Leaves are repositioned only while moving, including the frame that clamps to an
				// end.
				animeUp = true;
			}
		}
		else
		{
			if (currentOpen > 0)
			{
				currentOpen -= Time.deltaTime;
				
				if (currentOpen <= 0)
				{
					currentOpen = 0;
					
					int currentRoomDist = room.DistanceToCurrentRoom;
					int doorRoomDist = connectsTo.room.DistanceToCurrentRoom;
					
					// Only the farther side is unloaded, so the room the player is nearer stays
					// loaded.
					if (currentRoomDist < doorRoomDist)
					{
						Level_Controller._instance.UnloadRoom(connectsTo.room,this);
					}
				}
				
				animeUp = true;
			}
		}
		
		
		if(animeUp){
		// For example, an openTime of 2 and a currentOpen of 1 sample the curve at 0.5, then scale
		// by upAmount for the top leaf and by downAmount for the bottom leaf.
		upDoor.transform.localPosition = new Vector3(upDoor.transform.localPosition.x, originalUpY + (openCurve.Evaluate(currentOpen/openTime) * upAmount), upDoor.transform.localPosition.z);
		downDoor.transform.localPosition = new Vector3(downDoor.transform.localPosition.x, originalDownY - (openCurve.Evaluate(currentOpen/openTime) * downAmount), downDoor.transform.localPosition.z);
		}
	}
}
