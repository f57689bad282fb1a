/*
 * Performs a mid-air shot. On entry it copies the pellet count, spread and half the shot damage
 * from the OldShooter_Controller, then picks the living enemy within shotDistance whose direction
 * is closest in angle to moveDir. While active, it pins the player in the air and turns them
 * toward the target. When the state ends with an empty weapon, the player falls and a no-ammo
 * effect plays. Otherwise each pellet explodes near the target, or near a point shotDistance along
 * the negative gravity vector; one bullet is used and recoilState takes over.
 */
using UnityEngine;
using System.Collections.Generic;

public class OldShooter_AirShoot_State : CharacterState 
{
	public float shotDistance 	= 10f;
	public float explosionSize = 0.5f;
	public int damage = 1;
	public CharacterState recoilState;
	
	public int numberShots = 1;
	
	public GameObject target;
	private HashSet<GameObject> possibleTargets = new HashSet<GameObject>();
	
	public LayerMask shotLayers;

	public ParticleSystem shootParticles;
	public ParticleSystem noAmmoParticles;
	public ParticleSystem explosionParticles;
	public CombatSystem.Hit_Strength attack_Strength;
	public CombatSystem.Damage_Type attack_Type;

	protected Vector3 targetPos;
	
	public bool targets = true;
	
	private Vector3 originalMove;
	
	public float spread;
	public bool shootsDown;
	
	public float directionIntSpeed = 1;

	
	public override void SetBehaviour ()
	{
		originalMove = moveDir;
		
		numberShots = (int)base.GetComponent<OldShooter_Controller>().numberOfPellets;
		spread = (float)base.GetComponent<OldShooter_Controller>().spread;
		// This is integer division: a shotDamage of 1 gives 0, and a shotDamage of 3 gives 1.
		damage = (int)base.GetComponent<OldShooter_Controller>().shotDamage / 2;
		upDir = -player.gravityVector;
		player.currentNormal = player.gravityVector;
		
		if(targets)
		{
			possibleTargets.Clear();
			// Only colliders carrying an Enemy_CharacterController are kept. The HashSet stores
			// each GameObject once, even when it has several colliders in range.
			foreach(var v in Physics.OverlapSphere(this.transform.position, shotDistance, player.enemy_LayerMask))
			{
				if(v.GetComponent<Enemy_CharacterController>())
				{
					possibleTargets.Add(v.gameObject);
				}
			}
			
			// A target kept from earlier is reused. Otherwise the smallest angle wins; the search
			// starts from 360, so any living enemy qualifies.
			if(target == null)
			{
				var bAngle = 360f;
				foreach(var v in possibleTargets)
				{
					if(v.GetComponent<Enemy_CharacterController>().currentHealth > 0)
					if(Vector3.Angle(moveDir, v.transform.position - this.transform.position) < bAngle)
					{	
						bAngle = Vector3.Angle(moveDir, v.transform.position - this.transform.position);
						target = v;
					}
				}
			}


			if(target)
			{
				// Subtracting the projection leaves moveDir in the plane perpendicular to
				// currentNormal.
				moveDir = target.transform.position - this.transform.position;
				moveDir -= Vector3.Project(this.moveDir, player.currentNormal);
			}
		
		}
	}

	public override void UpdateBehaviour ()
	{
		if(activeState)
		{
			player.RigidBody.velocity = Vector3.zero;//sticks like glue in the air

			if(targets && target)
			{
				var dir = target.transform.position - this.transform.position;
				dir.Normalize();
				// For a unit currentNormal, this works out to currentNormal scaled by one minus
				// its dot product with dir. After normalizing, it equals currentNormal unless dir
				// lies exactly along it.
				var nDir = player.currentNormal - Vector3.Project(dir, player.currentNormal);
				nDir.Normalize();
				if(shootsDown)
				{
					moveDir = nDir;
					upDir = -dir;
					// The Slerp factor scales with frame time, speedFactor and directionIntSpeed,
					// so the facing eases toward the target instead of snapping.
					player.transform.rotation = 
						Quaternion.Slerp(player.transform.rotation, 
						Quaternion.LookRotation(nDir, -dir), 
						Time.deltaTime*player.speedFactor*directionIntSpeed);
				}
				else
				{
					moveDir = dir;
					upDir = player.currentNormal;
					player.transform.rotation = 
						Quaternion.Slerp(player.transform.rotation,
						 Quaternion.LookRotation(dir, nDir), 
						 Time.deltaTime*player.speedFactor*directionIntSpeed);
				}
			}
			else
			{
				if(shootsDown)
				{
					upDir = player.currentNormal;
				}
				else
				{
					moveDir = -player.currentNormal;
					upDir = originalMove;
				}
			}
		}
	}

	public override void SetEndState ()
	{
		// CheckBullets returns false only when the count is exactly zero.
		if(!base.GetComponent<OldShooter_Controller>().CheckBullets())
		{
			upDir = player.gravityVector;
			moveDir = Vector3.Cross(player.transform.right, upDir);
			player.SetFall();
			noAmmoParticles.Simulate(0.0005f, true);
			noAmmoParticles.Play();
		}
		else
		{
			if(targets && target)
			{
				targetPos = target.transform.position;
			}
			else
			{
				targetPos = this.transform.position - player.gravityVector*shotDistance;
			}
			
			shootParticles.Simulate(0.0005f, true);
			shootParticles.Play();
			
			// Each pellet aims at a random point within spread of targetPos. If a line from the
			// right hand to that point hits shotLayers, the explosion moves to the hit point.
			for(int i=0; i < numberShots; i++)
			{
				RaycastHit hit;
				
				Vector3 par = targetPos + Random.insideUnitSphere * spread;
				if(Physics.Linecast(player.position_rightHand.position, par, out hit, (int)shotLayers))
				{
					par = hit.point;
				}
				
				Vector3 direction = par - player.position_rightHand.position;
				direction.Normalize();
				
				var exs = Instantiate(explosionParticles.gameObject) as GameObject;
				exs.transform.parent = null;
				exs.transform.position = par;
				
				exs.GetComponent<ParticleSystem>().Simulate(0.0005f, true);
				exs.GetComponent<ParticleSystem>().Play();

			
				CombatSystem.DoExplosion(par, explosionSize, damage, attack_Strength, attack_Type, shotLayers, 0.25f, false);
			}
			
			// One bullet is used per shot, however many pellets were fired.
			base.GetComponent<OldShooter_Controller>().UseBullet();
			
			player.SetState(recoilState);

		}
		// Cleared so the next entry picks a fresh target.
		target = null;
	}

	public override void EndState ()
	{
		base.EndState();
		// A shot cut short by a blow never reaches SetEndState, so the target is also cleared here.
		target = null;
	}
}
