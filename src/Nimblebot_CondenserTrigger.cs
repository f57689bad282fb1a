/*
 * While on, enables the collider, keeps the electric particles running and stops the backpack from
 * shooting. It switches off once chargeTime passes on a clock that runs at the enemy's
 * speedFactor. A player entering the trigger takes 2 hard electric damage and sets off the
 * explosion particles, which also switches it off.
 */
using UnityEngine;

public class Nimblebot_CondenserTrigger : MonoBehaviour {

	public bool on;
	public ParticleSystem electricParticles;
	public ParticleSystem explosionParticles;
	public NimbleBot_BackPack backpack;

	private float currentTime;

	
	// Update is called once per frame
	void Update () 
	{
		if(on)
		{
			GetComponent<Collider>().enabled = true;
			if(!electricParticles.isPlaying)
				electricParticles.Play();
			backpack.NoShoot();

			currentTime += Time.deltaTime *backpack.enemy.speedFactor;
			if( currentTime > backpack.chargeTime )
			{
				currentTime = 0.0f;
				on = false;
			}
		}
		else
		{
			GetComponent<Collider>().enabled = false;
			if(electricParticles.isPlaying)
				electricParticles.Stop();
		}
	}


	void OnTriggerEnter(Collider coll)
	{
		if(coll.GetComponent<Player_CharacterController>())
		{
			explosionParticles.Play();
			on = false;

			CombatSystem.DoPlayerDamage(coll.gameObject.GetComponent<Player_CharacterController>(), 2, CombatSystem.Hit_Strength.HARD, CombatSystem.Damage_Type.ELECTRICITY, (transform.position + coll.gameObject.transform.position)/2, true);
		}
	}
}
