/*
 * Grants a +2 damage boost for a backstab after an evade. While evadeState.mod evaluates true, a
 * flag is armed. On the first update after that, the player's current state is checked against
 * statesForBackstab. If it matches, that state is remembered and the boost lasts until the player
 * leaves it; if not, the flag is simply dropped. Becoming collectible again clears everything and
 * removes any boost.
 */
using UnityEngine;

public class Smoker_Controller : CollectiblePart
{
	[SerializeField,EnumFlags]
	public CharacterState.StateType statesForBackstab;
	
    protected override IUpgradableValue[] UpgradeValues
    { 
        get { return new IUpgradableValue[]
            {
				evadeState.duration,
				evadeState.invisivilityLength,
				evadeState.attackedInvisibilityLength,
				evadeState.justInTime
            }; 
        } 
    } 
	
	private CharacterState specialState;
	private bool setSpecial;
	private bool hasBoosted;
	
	public Smoker_Evade_State evadeState;
	
	public override void UpdatePart()
	{
		base.UpdatePart();
		if(!isCollectible)
		{
			if(evadeState.mod && evadeState.mod != null)
			{
				setSpecial = true;
			}
			else if(setSpecial && FlagsHelper.IsSet(statesForBackstab, Level_Controller.player.currentState.stateType))
			{
				setSpecial = false;
				specialState = Level_Controller.player.currentState;
				
				// hasBoosted records that the +2 was applied, so the later branches know to take
				// it back.
				hasBoosted = true;
				Level_Controller.player.damageBoost += 2;
			}
			else if(setSpecial && !FlagsHelper.IsSet(statesForBackstab, Level_Controller.player.currentState.stateType))
			{
				setSpecial = false;
			}
			else if(!setSpecial && specialState != null && Level_Controller.player.currentState != specialState)
			{
				specialState = null;
				
				if(hasBoosted)
				{
					hasBoosted = false;
					Level_Controller.player.damageBoost -= 2;
				}
			}
		}
		else
		{
			specialState = null;
			setSpecial = false;
			
			if(hasBoosted)
			{
				hasBoosted = false;
				Level_Controller.player.damageBoost -= 2;
			}
		}
	}
}
