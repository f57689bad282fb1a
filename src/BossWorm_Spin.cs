/*
 * Ring attack. The worm moves toward the target and summons one enemy per spawn point after
 * spawnTime. It then stretches the state while any summon lives, and cuts it short once all are
 * dead or killed for straying. Ending restores the camera saved by BossWorm_Prepare.
 */
using UnityEngine;

public class BossWorm_Spin : EnemyState {
	
	
	private BossWorm_Enemy boss;
	public EnemyState nextstate;
	public float distance=5;
	public float spawnTime=1;
	public Transform[] spawnpoints;
	public int dangerLevel=150;
	public GameObject[] enemiesToSpawn;
	public float velocity=10;
	
	private Enemy_CharacterController[] spawnedEnemies;
	
	public float distanceToKill=15;
	
	public bool damagePlayer=true;

	public override void SetBehaviour ()
	{
		WormSplashParticles.activeParticles=true;
		
		boss= enemy.GetComponent<BossWorm_Enemy>();

		boss.ActivateExternalColliders();
		
		// Null means this activation has not spawned yet, so the spawn block runs once per entry.
		spawnedEnemies=null;
		
		GUI_HUD.Instance.cinematicHUD.SetCinematicOut();
		boss.DoneRing();
	}
	
	public override void EndBehaviour ()
	{
		WormSplashParticles.activeParticles=false;
		if(BossWorm_Prepare.lastCameraState!=null){
			CameraController._instance.SetState(BossWorm_Prepare.lastCameraState);
			BossWorm_Prepare.lastCameraState=null;
		}
	}
	
	public override float ValueState ()
	{
		return 0;
	}
	
	
	public override void UpdateBehaviour ()
	{
		enemy.RigidBody.velocity=-Vector3.up+  velocity*enemy.speedFactor*(new Vector3(Level_Controller.targetPos.position.x-enemy.transform.position.x,0,Level_Controller.targetPos.position.z-enemy.transform.position.z)).normalized;

		if(spawnedEnemies==null && currentTimeInOperation>spawnTime){
			spawnedEnemies= new Enemy_CharacterController[spawnpoints.Length];
			int i=0;
			foreach(Transform t in spawnpoints){
				
				int enemyIndex= Random.Range(0,enemiesToSpawn.Length);
				
				GameObject g= (GameObject ) Object.Instantiate(enemiesToSpawn[enemyIndex],t.position,t.rotation);
				g.SetActive(true);
				
				Enemy_CharacterController spawnedEnemy=g.GetComponent<Enemy_CharacterController>();
				
				// Each summon gets a spawn list built from dangerLevel, then is initialised and
				// put into its spawn state.
				Enemy_CharacterController.SpawnList list= spawnedEnemy.GetRawSpawnList(dangerLevel);
				
				spawnedEnemy.InstantiateEnemy( list);
				spawnedEnemy.SetSpawn();
				
				spawnedEnemies[i]=spawnedEnemy;
				
				
				
				i++;
				
			}
				
		}else if(spawnedEnemies!=null){
			bool allDead=true;
			for(int i=0;i<spawnedEnemies.Length;i++){
				if(spawnedEnemies[i]!=null && spawnedEnemies[i].currentHealth>0){
					allDead=false;
					// Summons farther than distanceToKill from the boss are killed outright.
					if(Vector3.Distance(spawnedEnemies[i].transform.position,boss.transform.position)>distanceToKill)
					{
						spawnedEnemies[i].currentHealth=0;
				
						spawnedEnemies[i].SetDeath();
					}
		
				}
				
			}
			// While any summon remains, passing half the duration rewinds the clock by half,
			// holding the state open; for example, with duration 10, 5.2 s goes back to 0.2 s.
			if(!allDead && currentTimeInOperation> duration/2){
				currentTimeInOperation-=duration/2;
				
				
				
			}else if(allDead && currentTimeInOperation< duration-2){
				// With all summons dead, the clock jumps to 1.5 s before the end unless already
				// within 2 s of it; for example, with duration 10, 3 s becomes 8.5 s.
				currentTimeInOperation=duration-1.5F;
				
			}
			
		
		}
		
	}
	public override void PlayerCollision (Collision collision)
	{
		if(damagePlayer)
			boss.DamagePlayer(collision);
	}
	/// <summary>
	/// Contact with other enemies is gated by the same damagePlayer flag.
	/// </summary>
	public override void EnemyCollision (Collision collision)
	{
		if(damagePlayer)
			boss.DamageEnemy(collision);
	}

	public override void SetNextState ()
	{
		if(nextstate!=null)
		enemy.SetState(nextstate);
		else
			enemy.SetWalk();
	}
}
