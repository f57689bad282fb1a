/*
 * Carries a newly spawned enemy along a curved path and then releases it. Spawn has to be called
 * first: it instantiates enemyToLaunch as a child at the launcher's origin, instantiates it from
 * the raw spawn list for dangerLevel and puts it in its spawn state. Each physics step, the
 * launcher's velocity comes from both curves sampled at timer/timeToRelease. After timeToRelease
 * the enemy is reparented and set falling along the launcher's forward, the toDettach transforms
 * are unparented and the launcher destroys itself.
 */
using UnityEngine;

public class NimbleBot_Launcher : MonoBehaviour {

	private float timer=0;
	/// <summary>
	/// The time to release the grabbed _enemy.
	/// </summary>
	public float timeToRelease=3f;
	/// <summary>
	/// The horizontal speed.
	/// </summary>
	public float horizontalSpeed=5f;
	public AnimationCurve horizontalSpeedCurve;
	/// <summary>
	/// The vertical speed.
	/// </summary>
	public float verticalSpeed=5f;
	public AnimationCurve verticalSpeedCurve;
	public Transform[] toDettach;
	
	private Enemy_CharacterController enemySpawning;
	public GameObject launchedEnemy;
	/// <summary>
	/// Level of enemies to spawn.
	/// </summary>
	public int dangerLevel;
	/// <summary>
	/// The _enemy to launch.
	/// </summary>
	public GameObject enemyToLaunch;
	private Rigidbody rigidBody;

	private void Awake()
	{

	}
	private Rigidbody RigidBody
	{
		get
		{
			if(rigidBody==null)
			{
				rigidBody=GetComponent<Rigidbody>();
			}
			return rigidBody;
		}
	}
	
	public void Spawn()
	{
		GameObject go=(GameObject)Instantiate(enemyToLaunch,transform.position,transform.rotation);
		launchedEnemy=go;
		launchedEnemy.transform.parent=transform;
		launchedEnemy.transform.localPosition=Vector3.zero;
		launchedEnemy.transform.localRotation=Quaternion.identity;
		launchedEnemy.SetActive(true);
		Enemy_CharacterController enemy=go.GetComponent<Enemy_CharacterController>();
		enemySpawning=enemy;
		Enemy_CharacterController.SpawnList sp=enemy.GetRawSpawnList(dangerLevel);
		enemy.InstantiateEnemy(sp);
		
		enemySpawning.SetSpawn();
		timer=0;
	}

	private void FixedUpdate () {
		timer+=Time.deltaTime;
		if(timer>timeToRelease)
		{
			enemySpawning.transform.parent=transform.parent;
			enemySpawning.SetFall();
			enemySpawning.currentState.moveDir=transform.forward;
			enemySpawning=null;
			foreach (Transform item in toDettach)
			{
				item.parent=null;
			}
			Destroy(gameObject);
		}else
		{
			// Holding the carried enemy's state time at zero keeps its state from advancing in
			// flight.
			enemySpawning.currentState.currentTimeInOperation=0;
		}
		// At timer 1.5 with timeToRelease 3 both curves are sampled at 0.5.
		RigidBody.velocity=transform.forward*horizontalSpeedCurve.Evaluate(timer/timeToRelease)*horizontalSpeed+ transform.up*verticalSpeedCurve.Evaluate(timer/timeToRelease)*verticalSpeed;
	}
}
