using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Part that hands its own open states and backpack object to the enemy's BackPackController once
/// attached.
/// </summary>
public class BackPackHolder : EnemyPart {

	/// <summary>
	/// A backpack holder.
	/// Contains all the methods and variables neded to add a backpack to a bombBot
	/// </summary>
	public List<EnemyState> openBackPackStates;
	/// <summary>
	/// The object attached to the backpack.
	/// </summary>
	public Transform backpackTransform;

	private BackPackController bp;

	private void OnEnable()
	{
		if(!enemy)
		{
			if(backpackTransform)
			{
				backpackTransform.localScale=Vector3.one;
				backpackTransform.localPosition=new Vector3(0,0.5f,0);
			}
		}
	}

	private void FixedUpdate()
	{
		UpdateBackpack();
		if(enemy)
		{
			// Copying happens only once; bp stays set afterward, so the states are not added
			// again.
			if(!bp)
			{
				bp=enemy.GetComponent<BackPackController>();
				foreach (EnemyState state in openBackPackStates)
				{
					bp.openBackPackStates.Add(state);
				}
				if(backpackTransform)
				{
					bp.backpackTransform=backpackTransform;
				}

			}
		}else if(backpackTransform)
		{
			
			// Without an enemy the backpack is shown at full size, resting on its base.
			backpackTransform.localScale=Vector3.one;
			backpackTransform.localPosition=new Vector3(0,0.5f,0);
		}
	}

	public virtual void UpdateBackpack()
	{
		
	}
	
	
}
