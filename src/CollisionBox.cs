/*
 * A trigger box that records which GameObjects overlap it and answers queries about them. It can
 * report whether an enemy is inside and which player, movables, enemies, shots or active blockers
 * touch it, and find the active blocker nearest a point. SetBox must run before any query, because
 * it creates or reuses the BoxCollider and sets the local bounds. The player test checks a point
 * against those cached bounds and does not use the contact list.
 */
using UnityEngine;
using System.Collections.Generic;
using QuavoVio.Extensions;

public class CollisionBox : MonoBehaviour {

	/// <summary>
	/// Filled by OnTriggerEnter and emptied by OnTriggerExit; a GameObject that enters with several
	/// colliders can appear more than once.
	/// </summary>
	private List<GameObject> objectsInContact;
	private Vector3 box_position;
	private Vector3 box_Size;

	void Awake()
	{
		objectsInContact = new List<GameObject> ();

	}

	public void SetBox(Vector3 position, Vector3 scale)
	{
        // Clears stored contacts, so objects already inside are not listed until a new
        // OnTriggerEnter reports them.
        objectsInContact.Clear();
		BoxCollider boxCollider;
		if(gameObject.GetComponent<BoxCollider>())
		{
			boxCollider = gameObject.GetComponent<BoxCollider>();
		}
		else
		{
			boxCollider = gameObject.AddComponent<BoxCollider>();
		}

		boxCollider.isTrigger = true;
		boxCollider.center = position;
		boxCollider.size = scale;
		box_position = position;
		box_Size = scale;
	}

	public bool CollidesWithPlayer()
	{
		if(Level_Controller.player.untargetable)
		{
			return false;
		}
		// Takes the point half a unit along the target's up axis, converts it into this box's
		// local space and tests it against the cached bounds. Points on the boundary count as
		// outside, and an untargetable player never collides.
		Vector3 playercenter = Level_Controller.targetPos.position + Level_Controller.targetPos.up / 2;
		playercenter = transform.InverseTransformPoint (playercenter);
		if( playercenter.x > box_position.x - box_Size.x/2 &&
			playercenter.x < box_position.x + box_Size.x/2 &&
			playercenter.y > box_position.y - box_Size.y/2 &&
			playercenter.y < box_position.y + box_Size.y/2 &&
			playercenter.z > box_position.z - box_Size.z/2 &&
		    playercenter.z < box_position.z + box_Size.z/2)
		{
			return true;
		}
		return false;
	}

	public bool CollidesWithEnemy()
	{
		// The null checks skip listed objects that have been destroyed.
		foreach(GameObject o in objectsInContact)
		{
			if(o != null && (o.GetComponent<Enemy_CharacterController>() || o.GetComponent<Enemy_CollisionBox>()))
			{
				return true;
			}
		}
		return false;
	}

	public Player_CharacterController GetPlayerInContact()
	{
		foreach(GameObject o in objectsInContact)
		{
			if(o != null && o.GetComponent<Player_CharacterController>())
			{
				return o.GetComponent<Player_CharacterController>();
			}
		}
		return null;
	}

    public Movable_Element[] GetmovablesInContact()
    {
        List<Movable_Element> movables = new List<Movable_Element>();
        foreach (GameObject o in objectsInContact)
        {
            if (o != null && o.GetComponent<Movable_Element>())
            {
                movables.Add(o.GetComponent<Movable_Element>());
            }
        }
        // Returns null instead of an empty array when nothing matches, as the other array queries
        // here do.
        if (movables.Count > 0)
        {
            return movables.ToArray();
        }
        return null;
    }

    public Collider[] GetEnemiesInContact()
	{
		List<Collider> enemies = new List<Collider> ();
		foreach(GameObject o in objectsInContact)
		{
			if(o != null && o.GetComponent<Enemy_CharacterController>())
			{
				enemies.Add(o.GetComponent<Collider> ());
            }
            else if(o != null && o.GetComponent<Enemy_CollisionBox>())
            {
                o.GetComponent<Enemy_CollisionBox>().BoxHit();
                enemies.Add(o.GetComponent<Collider>());
            }
        }
        if (enemies.Count > 0)
        {
            return enemies.ToArray();
        }
		return null;
	}

	public Enemy_Shot[] GetShotsInContact()
	{
		List<Enemy_Shot> shots = new List<Enemy_Shot> ();
		foreach(GameObject o in objectsInContact)
		{
			if(o != null && o.GetComponent<Enemy_Shot>())
			{
				shots.Add(o.GetComponent<Enemy_Shot> ());
			}
		}
		if(shots.Count > 0)
		{
			return shots.ToArray();
		}
		return null;
	}

	public Collider[] GetBlockersInContact()
	{
		List<Collider> blockers = new List<Collider> ();
		foreach(GameObject o in objectsInContact)
		{
            if (o != null) { 
			    HitBlocker block = o.GetComponent<HitBlocker>();
			    // Only blockers with blockerActive set are returned.
			    if(block != null && block.blockerActive)
			    {
				    blockers.Add(o.GetComponent<Collider>());
			    }
            }
		}
        if (blockers.Count > 0)
        {
            return blockers.ToArray();
        }
		return null;
	}

	public HitBlocker GetCloserBlockerInContact(Vector3 pos)
	{
		HitBlocker closer = null;
		foreach(GameObject o in objectsInContact)
		{
            if (o != null) { 
			    HitBlocker block = o.GetComponent<HitBlocker>();
			    if(block != null && block.blockerActive)
			    {
				    // Keeps the blocker nearest to pos; on a tie, the one listed earlier stays.
				    if(closer == null || (pos - block.transform.position).magnitude < (pos - closer.transform.position).magnitude)
				    {
					    closer = block;
				    }
			    }
            }
		}
		return closer;
	}

	public HitBlocker GetCloserBlockerInContact(Vector3 pos, Player_CharacterController player)
	{
		HitBlocker closer = null;
		foreach(GameObject o in objectsInContact)
		{
            if (o != null) { 
			    HitBlocker block = o.GetComponent<HitBlocker>();
			    if(block != null && block.blockerActive)
			    {
				    // Limits the search to blockers whose ancestor lookup finds this player.
				    Player_CharacterController blockerPlayer = block.GetComponentInAncestor<Player_CharacterController>();
				    if(blockerPlayer == player)
				    {
						    if(closer == null || (pos - block.transform.position).magnitude < (pos - closer.transform.position).magnitude)
						    {
							    closer = block;
						    }
				    }
			    }	
            }
		}
		return closer;
	}

	public HitBlocker GetCloserBlockerInContact(Vector3 pos, Enemy_CharacterController enemy)
	{
		HitBlocker closer = null;
		foreach(GameObject o in objectsInContact)
		{
            if (o != null) { 
			    HitBlocker block = o.GetComponent<HitBlocker>();
			    if(block != null && block.blockerActive)
			    {
				    // Same search, limited to blockers belonging to the given enemy.
				    Enemy_CharacterController blockerEnemy = block.GetComponentInAncestor<Enemy_CharacterController>();
				    if(blockerEnemy == enemy)
				    {
					    if(closer == null || (pos - block.transform.position).magnitude < (pos - closer.transform.position).magnitude)
					    {
						    closer = block;
					    }
				    }
			    }
            }
		}
		return closer;
	}

	void OnTriggerEnter(Collider other)
	{
		objectsInContact.Add (other.gameObject);
	}
	void OnTriggerExit(Collider other)
	{
		// List.Remove drops one matching entry per exit, balancing one add per enter.
		objectsInContact.Remove (other.gameObject);
	}


}
