/*
 * Trigger that tracks scenery touching the worm head; inContact stays true while at least one
 * CollidableScenery collider is inside.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BossWorm_HeadChecker : MonoBehaviour
{
	public BossWorm_Enemy boss;

	private List<Collider> colliders;

	public LayerMask layerGround;

	public bool inContact
	{
		get
		{
			return this.colliders.Count > 0;
		}
	}

	private void Start()
	{
		this.colliders = new List<Collider>();
	}

	private void OnTriggerEnter(Collider coll)
	{
		if (coll.gameObject.layer == LayerMask.NameToLayer("CollidableScenery"))
		{
			this.colliders.Add(coll);
		}
	}

	private void OnTriggerExit(Collider coll)
	{
		// Only tracked colliders are removed; others were never added.
		if (this.colliders.Contains(coll))
		{
			this.colliders.Remove(coll);
		}
	}
}
