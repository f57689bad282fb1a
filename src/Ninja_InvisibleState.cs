using UnityEngine;

/// <summary>
/// Timed invisibility move: after a threshold of its duration the player model is hidden, enemies
/// cannot target the player, and with the confuse upgrade the shared target position drifts
/// randomly.
/// </summary>
public class Ninja_InvisibleState : CharacterAttackState
{
	private bool invisivilitySet;
	
	public ParticleSystem endParticles;
	
	[SerializeField]
	private float timeBetweenUses = 5;
	/// <summary>
	/// Game time before which CheckSet refuses entry; set both on entry and on exit, so the
	/// cooldown counts from whichever came last.
	/// </summary>
	private float nextActiveTime;
	
	public UpgradeBool confuses;
	private Vector3 confusepos;
	
	public override bool CheckSet()
	{
		//makes sure that enough time has passed to use the state again
		return nextActiveTime < Time.time && base.CheckSet();
	}
	
	public override void UpdateMovement ()
	{
		base.UpdateMovement ();
		
		//once the threshold is reached, the player becomes invisible
		if(currentTimeInOperation / duration >= invulnerabilityThresholds[0].x && !invisivilitySet)
		{
			SetInvisivility();
		}
		
		//cancels the move when the camera action button is released
		if (!GameInput.IsPressed(InputButton.CameraAction))
		{
			// Jumping the timer to the full duration ends the move on the next check, so holding
			// the button is required the whole time.
			currentTimeInOperation  = duration;
		}
		
		//if the enemies get confused, the target pos is constantly set to a random, querky pos
		if(confuses)
		{
			// Accumulated rather than reset each frame, so the target wanders further over time: a
			// random step of up to 5 units per frame.
			confusepos += UnityEngine.Random.insideUnitSphere*5;
			Level_Controller.targetPos.position = confusepos;
		}
		
		//player becomes untargetable
		Level_Controller.player.untargetable = true;
	}
	
	/// <summary>
	/// Sets the attack and all its relevant variables
	/// </summary>
	public override void SetAttack ()
	{
		nextActiveTime = Time.time + timeBetweenUses;
		invisivilitySet = false;
		
		// Starting the wander from the current target position keeps the first frame close to
		// where enemies were already aiming.
		confusepos = Level_Controller.targetPos.position;
		
		//enemies lose line of sight
		Level_Controller.player.untargetable = true;
	}
	
	/// <summary>
	/// Ends the attack
	/// </summary>
	public override void EndAttack ()
	{
		nextActiveTime = Time.time + timeBetweenUses;
		// Only undoes the hide if it happened, so ending before the threshold shows no end
		// particles.
		UnsetInvisivility();
		
		//enemies can see player
		Level_Controller.player.untargetable = false;
	}
	
	
	/// <summary>
	/// Sets the invisibility so that the player is not rendered.
	/// For now, only the mesh object is deactivated.
	/// 
	/// </summary>
	private void SetInvisivility()
	{
		if(!invisivilitySet)
		{
			invisivilitySet = true;
			
			Level_Controller.player.model.gameObject.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// Removes the invisibility.
	/// </summary>
	private void UnsetInvisivility()
	{
		if(invisivilitySet)
		{
			invisivilitySet = false;

			// Simulating a short slice first makes the burst visible on the same frame it starts.
			endParticles.Simulate(0.05f);
			endParticles.Play();
			
			Level_Controller.player.model.gameObject.SetActive(true);
		}
	}
}
