/*
 * Combo attack with a cooldown measured from its last start. During a window given as fractions of
 * the duration, two remote lasers are switched on, then off again.
 */
using UnityEngine;

public class Boss1_SuperCombo : Enemy_AdvancedAttack
{
	private float previousTime;
	public float timeBetweenCombos = 8;
	public float distanceToAttack = 7;
	public float minimumDistanceToAttack = 3;
	public Vector2 laserTime;
	
	public RemoteControlledLaser laser1;
	public RemoteControlledLaser laser2;
	
	private bool shot;
	
	public override float ValueState ()
	{
		if (enemy&&enemy.isInCamera())
		{
			if (Time.time -previousTime > timeBetweenCombos)
			if(Vector3.Distance(Level_Controller.targetPos.position,enemy.transform.position) < distanceToAttack )
			{
				if (Vector3.Distance(Level_Controller.targetPos.position,enemy.transform.position) > minimumDistanceToAttack)
				{
					// With a follow-up state, the score is drawn from that state's valuation.
					if (nextState)
					{
						return Random.Range(0,nextState.standardValuation);
					}
					return Random.Range(0,standardValuation);
				}
			}
		}
		return 0;
	}
	
	public override void  UpdateBehaviour ()
	{
		base.UpdateBehaviour ();
		
		target = Level_Controller.targetPos;
		// With laserTime (0.3, 0.7) and a 5 s duration the lasers run from 1.5 s to 3.5 s. shot
		// makes each Activate and Deactivate happen once.
		if (currentTimeInOperation/duration > laserTime.x && currentTimeInOperation/duration < laserTime.y)
		{
			if(!shot)
			{
				shot = true;
				laser1.Activate(target.gameObject);
				laser2.Activate(target.gameObject);
			}
		}
		else if (shot)
		{
			shot = false;
			laser1.Deactivate(target.gameObject);
			laser2.Deactivate(target.gameObject);
		}
	}
	
	
	
	public override void SetAdvancedState ()
	{
		previousTime = Time.time;
		shot = false;
		laser1.enemyToIgnore = enemy;
		laser2.enemyToIgnore = enemy;
	}
	
	public override void EndAdvanceState ()
	{
		// Ending inside the window still switches the lasers off.
		if(shot)
		{
			shot = false;
			laser1.Deactivate(target.gameObject);
			laser2.Deactivate(target.gameObject);
		}
	}
}
