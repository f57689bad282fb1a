/*
 * Laser attack valued only when the target is on camera, inside the distance band, and attackTimer
 * exceeds timeBetweenAttacks times retarder. During the laserTime window, given as fractions of
 * duration, both lasers are switched on once at the target. They switch off when the window ends
 * or the state exits.
 */
using UnityEngine;

public class Boss1_LaserSweep_State : Enemy_AdvancedAttack
{


	public Vector2 laserTime;
	public RemoteControlledLaser laser1, laser2;

	public float distanceToAttack = 7.0f, minimumDistanceToAttack = 3.0f, retarder = 4;
	bool shot;

	public override float ValueState ()
	{
		if(enemy && enemy.isInCamera() && enemy.attackTimer > enemy.timeBetweenAttacks*retarder && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position)<distanceToAttack && Vector3.Distance(Level_Controller.targetPos.position, enemy.transform.position)>minimumDistanceToAttack){
			if(nextState)
				return Random.Range(0, nextState.standardValuation);
			return Random.Range(0, standardValuation);
		}
		return 0;
	}

	public override void UpdateBehaviour(){
		base.UpdateBehaviour();

		target = Level_Controller.targetPos;
		// With duration 3 and laserTime (0.2, 0.8), the lasers run from 0.6 s to 2.4 s.
		if(currentTimeInOperation/duration > laserTime.x && currentTimeInOperation/duration < laserTime.y){
			if(!shot){
				shot = true;
				laser1.Activate(target.gameObject);
				laser2.Activate(target.gameObject);
			}
		}else if(shot){
			shot = false;
			laser1.Deactivate(target.gameObject);
			laser2.Deactivate(target.gameObject);
		}
	}

	public override void SetAdvancedState ()
	{
		shot = false;
		// Both lasers are told to ignore this enemy.
		laser1.enemyToIgnore = enemy;
		laser2.enemyToIgnore = enemy;
	}

	public override void EndAdvanceState ()
	{
		// If the state ends inside the window, this switches the lasers off so they do not stay
		// active.
		if(shot){
			shot = false;
			laser1.Deactivate(target.gameObject);
			laser2.Deactivate(target.gameObject);
		}
	}
}
