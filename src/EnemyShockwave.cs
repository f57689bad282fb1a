using UnityEngine;

/// <summary>
/// A ground shockwave. Activation point 0 only plays particles. Each later point damages a grounded
/// player standing in the distance ring between the previous and the current wave distance.
/// </summary>
public class EnemyShockwave : EnemyAttack 
{
	public float[] waveDistances;

	public override void UpdateAttack (float time)
	{
		//Don't do anything if time is before correct time.
		if (time > 0)
		{
			//Go through the activation points, and check if is lower than current time, and hasn't been activated.
			for (int i = 0; i < activationPoints.Length; i ++)
			{
				//Check if that activation point has been active
				if (time >= activationPoints[i] && !hasBeenActivated[i])
				{
					if (i == 0)
					{
						hasBeenActivated[i] = true;
						//Shoot out all the attached particles.
						foreach (ParticleSystem par in particles)
						{
							par.Play();
						}
					}
					else
					{
						hasBeenActivated[i] = true;
						
						Vector3 	diff = Level_Controller.player.transform.position - enemy.transform.TransformPoint(collisionPositions[i]);
						// The vertical component is removed, so only horizontal distance counts.
						diff -= Vector3.Project(diff, Vector3.up);
						float dis = diff.magnitude * enemy.transform.localScale.x;

						// waveDistances must be at least as long as activationPoints. For example,
						// with distances {0,2,4}, point 2 hits when the horizontal distance is
						// between 2 and 4.
						if (Level_Controller.player.currentState.CheckGround() && dis < waveDistances[i] && dis > waveDistances[i - 1])
						{
							DoDamage(i);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Because this uses new instead of override, the base UpdateAttack still calls the box-based
	/// DoDamage. Only this class's UpdateAttack reaches this version.
	/// </summary>
	public new virtual void DoDamage(int box)
	{
		Player_CharacterController temp = Level_Controller.player;
		if (temp)
		{
			int att = enemy.currentState.AttackHit(Level_Controller.player);
            CombatSystem.DoPlayerDamage(temp, attack_Damage + enemy.damageBoost + att, attack_Strength, attack_Type, collisionBoxes[box].transform.position, true);
		}
	}
}
