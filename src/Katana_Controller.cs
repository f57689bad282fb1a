/*
 * Katana weapon that exposes three upgradable values: damage boost, speed factor and
 * special-attack unlock. It keeps its particle effect playing while it is a collectible or the
 * player's current weapon, and stops it otherwise.
 */
using UnityEngine;

public class Katana_Controller : CollectibleWeapon 
{
	public ParticleSystem Katana_particles;
	
	public UpgradeInt damageBoost;
	public UpgradeFloat speedFactor;
	public UpgradeBool canDoSpecialAttack;
	
	protected override IUpgradableValue[] UpgradeValues
	{
		get
		{
			// A new array is built on each access, in a fixed order: damage, speed, special.
			return new IUpgradableValue[]{damageBoost,speedFactor,canDoSpecialAttack};
		}
	}
	
	public override void UpdatePart()
	{
		base.UpdatePart();
		if(Katana_particles)
		{
			if(!isCollectible)
			{
				if(Level_Controller.player.current_Weapon == this)
				{
					if(!Katana_particles.isPlaying)
					{
						// A tiny simulate step before Play, with restart off, so the effect starts
						// from an advanced state rather than empty.
						Katana_particles.Simulate(0.0005f, false);
						Katana_particles.Play(false);
					}
					
				}
				else
				{
					if(Katana_particles.isPlaying)
						Katana_particles.Stop(true);
				}
			}
			else
			{
				if(!Katana_particles.isPlaying)
				{
					Katana_particles.Simulate(0.0005f, false);
					Katana_particles.Play(false);
				}
			}
		}
	
	}
	
	public virtual int GetDamageBoost()
	{
		// Relies on the upgrade type converting implicitly to int.
		return damageBoost;
	}
	
	public float GetSpeedFactor()
	{
		return speedFactor;
	}
}
