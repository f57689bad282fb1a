/*
 * Recovery state after a launch. On entry it sphere-casts back along the worm against checkLayers
 * and runs a configured event sequence on a hit, then restores the running colliders and sinks in
 * place.
 */
using Sequences;
using UnityEngine;

public class BossWorm_LaunchRecover : EnemyState
{
	private BossWorm_Enemy boss;

	[SerializeField]
	private IEventProxy sequence;

	public LayerMask checkLayers;

	public float headDistance;

	public bool splashes = true;

	public float length = 10f;

	/// <summary>
	/// Reading gives null when no proxy exists; setting creates the proxy on first use.
	/// </summary>
	public IEvent Sequence
	{
		get
		{
			IEvent result;
			if (this.sequence == null)
			{
				result = null;
			}
			else
			{
				result = this.sequence.Result;
			}
			return result;
		}
		set
		{
			if (this.sequence == null)
			{
				this.sequence = new IEventProxy();
			}
			this.sequence.Result = value;
		}
	}

	public override void SetBehaviour()
	{
		WormSplashParticles.activeParticles = this.splashes;
		this.boss = this.enemy.GetComponent<BossWorm_Enemy>();
		this.CheckForPlayer();
		this.boss.ActivateExternalColliders();
	}

	private void CheckForPlayer()
	{
		// The cast starts 61 scaled units ahead of the worm and sweeps backward with a radius of 2
		// scaled units, over length scaled units.
		Vector3 origin = this.enemy.transform.position + this.enemy.transform.forward * this.enemy.transform.localScale.x * 61f;
		float maxDistance = this.length * this.enemy.transform.localScale.x;
		RaycastHit raycastHit;
		if (Physics.SphereCast(origin, 2f * this.enemy.transform.localScale.x, -this.enemy.transform.forward, out raycastHit, maxDistance, this.checkLayers))
		{
			this.Sequence.Run();
		}
	}

	public override void EndBehaviour()
	{
		WormSplashParticles.activeParticles = false;
	}

	public override float ValueState()
	{
		return 0f;
	}

	public override void UpdateBehaviour()
	{
		this.enemy.RigidBody.velocity = -Vector3.up;
	}
}
