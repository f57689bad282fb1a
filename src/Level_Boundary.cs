/*
 * Sends any player touching this trigger volume who is not dead to respawn through the level
 * controller, and kills or removes enemies not already dead. Both the enter and stay handlers do
 * nothing while the HUD fade runs, so an object still inside when the fade ends is handled then.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class Level_Boundary : MonoBehaviour
{
	/// <summary>
	/// When true, enemies are destroyed outright instead of going through SetDeath.
	/// </summary>
	[SerializeField] bool destroyEnemies = false;

	void Start()
	{
		foreach(var col in GetComponents<Collider>()) {
			if(!col.isTrigger)
				Debug.LogWarning("Level boundary colliders should be triggers.", col.gameObject);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (Camera_GUI.GUI.HUD.HUDFade._instance.isFading)
			return;

		Player_CharacterController player;
		player = other.GetComponent<Player_CharacterController>();
		if(player != null)
		{
			if(!player.IsDead)
				StartCoroutine(Level_Controller._instance.RespawnPlayer(player, 1));
		}
		else
		{
			Enemy_CharacterController enemy;
			enemy = other.GetComponent<Enemy_CharacterController>();
			// Enemies already in the DEATH state are skipped, so they are not killed or destroyed
			// twice.
			if(enemy != null && enemy.currentState.type != EnemyState.StateType.DEATH)
			{
				if(!destroyEnemies)
					enemy.SetDeath();
				else
					Destroy(other.gameObject);
			}
		}
	}

	/// <summary>
	/// Repeats the OnTriggerEnter checks on each physics step while the collider stays inside.
	/// </summary>
	void OnTriggerStay(Collider other)
	{
		if (Camera_GUI.GUI.HUD.HUDFade._instance.isFading)
			return;

		Player_CharacterController player;
		player = other.GetComponent<Player_CharacterController>();
		if(player != null)
		{
			if(!player.IsDead)
				StartCoroutine(Level_Controller._instance.RespawnPlayer(player, 1));
		}
		else
		{
			Enemy_CharacterController enemy;
			enemy = other.GetComponent<Enemy_CharacterController>();
			if(enemy != null && enemy.currentState.type != EnemyState.StateType.DEATH)
			{
				if(!destroyEnemies)
					enemy.SetDeath();
				else
					Destroy(other.gameObject);
			}
		}
	}
}
