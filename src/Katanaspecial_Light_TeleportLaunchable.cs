using UnityEngine;

/// <summary>
/// Blade of light thrown by the katana's teleport special. Launch sends it from the sword along a
/// direction, and it catches the first living enemy it touches; Return brings it back to the
/// sword and, when it was launched to teleport the enemy, sets the caught enemy down in front of
/// the player.
/// </summary>
public class Katanaspecial_Light_TeleportLaunchable : MonoBehaviour
{
	public float speed = 30f;
	public float catchRadius = 0.5f;
	/// <summary>
	/// How far in front of the player a teleported enemy lands.
	/// </summary>
	public float returnDistance = 1.5f;

	private Transform home;
	private Vector3 homePosition;
	private Quaternion homeRotation;
	private bool activeAtHome;

	private Vector3 direction;
	private bool launched;
	private bool teleportsEnemy;
	private Enemy_CharacterController caught;

	/// <summary>
	/// The blade may rest hidden on the sword; it shows while flying and goes back as it was.
	/// </summary>
	public void Launch(Vector3 dir, bool teleports)
	{
		if (!launched)
		{
			home = transform.parent;
			homePosition = transform.localPosition;
			homeRotation = transform.localRotation;
			activeAtHome = gameObject.activeSelf;
		}
		gameObject.SetActive(true);
		direction = dir.normalized;
		teleportsEnemy = teleports;
		caught = null;
		launched = true;
		transform.parent = null;
	}

	void Update()
	{
		if (!launched || caught != null)
		{
			return;
		}
		Player_CharacterController player = Level_Controller.player;
		transform.position += direction * speed * Time.deltaTime * player.speedFactor;
		foreach (Collider coll in Physics.OverlapSphere(transform.position, catchRadius, player.enemy_LayerMask))
		{
			Enemy_CharacterController enemy = coll.GetComponent<Enemy_CharacterController>();
			if (enemy != null && enemy.IsAlive)
			{
				caught = enemy;
				transform.position = enemy.transform.position + enemy.transform.up;
				break;
			}
		}
	}

	public void Return()
	{
		if (!launched)
		{
			return;
		}
		launched = false;
		Player_CharacterController player = Level_Controller.player;
		if (caught != null && teleportsEnemy && caught.IsAlive)
		{
			caught.transform.position = player.transform.position + player.transform.forward * returnDistance;
		}
		caught = null;
		transform.parent = home;
		transform.localPosition = homePosition;
		transform.localRotation = homeRotation;
		gameObject.SetActive(activeAtHome);
	}
}
