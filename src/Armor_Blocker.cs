/*
 * A breakable armour piece. It blocks hits from the player or from other enemies, reports each
 * successful block as damage to its Armor_Controller, and flashes a highlight colour. When
 * ArmorBreak is called, the piece detaches and a physics impulse knocks it away from its enemy. It
 * then fades out over dissapearTime seconds and destroys itself. Update drives the flash, and
 * FixedUpdate drives the fade and switches blocking back on while the piece is intact.
 */
using UnityEngine;
using Effects;

[RequireComponent(typeof(Rigidbody))]
public class Armor_Blocker : HitBlocker {

	public bool broken = false;
	public Armor_Controller armor;
	protected bool dissapear = false;
	private float dissapearTimer = 0;
	public float explosionStrength = 2.5f;
	public float dissapearTime = 2f;
	public Shader dissapearShader;

	public Color flashColor;
	private float flashTimer = 0;
	public float flashTime = 0.15f;
	private bool flashing = false;
	private Rigidbody rigidBody;
    private bool reseted = false;
    public int vulnerability = 1;

    private Color nullColor = new Color(0, 0, 0, 0);
    /// <summary>
    /// Caches the Rigidbody on first access; RequireComponent ensures the object has one.
    /// </summary>
    private Rigidbody RigidBody
	{
		get{
			if(rigidBody == null)
			{
				rigidBody = GetComponent<Rigidbody> ();
			}
			return rigidBody;
		}
	}


	/// <summary>
	/// Takes effect only once, because the broken flag makes later calls do nothing. Blocking stops
	/// at once, and the fade starts on the next FixedUpdate.
	/// </summary>
	public virtual void ArmorBreak(Enemy_CharacterController enemy)
	{
		if(!broken)
		{
			broken = true;
			dissapear = true;
			blockerActive = false;
			Level_Controller.ShakeCam (0.35f, transform.position);
			RigidBody.isKinematic = false;
			RigidBody.interpolation = RigidbodyInterpolation.Interpolate;
			RigidBody.WakeUp();
			// Pushes the piece away from a point half the enemy's capsule height up its body, with
			// an impulse of size explosionStrength.
			RigidBody.AddForce((transform.position - (enemy.transform.position + enemy.transform.up * enemy.CapCollider.height/2)).normalized * explosionStrength, ForceMode.Impulse);
			transform.parent = null;

			Renderer renderer = GetComponent<Renderer> ();

			renderer.material = new Material(renderer.material);
			renderer.material.shader = dissapearShader;
            gameObject.layer = LayerMask.NameToLayer("DettachedMovable_Elements");
		}
	}

	public override bool DoBlock(Player_CharacterController player, CombatSystem.Hit_Strength strength, bool hitStun = true)
	{
		if(!base.DoBlock(player, strength, hitStun))
		{
			return false;
		}
		else
		{
			// Damage is one more than the strength's enum value, times vulnerability: a strength
			// with value 2 and vulnerability 1 deals 3.
			int potency = 1 + (int)strength;
			armor.DoDamage(potency * vulnerability, this);
			flashTimer = 0;
			flashing = true;
            return true;
        }
	}


    public virtual void Flash()
    {
        flashTimer = 0;
        flashing = true;
    }

	public override bool DoBlock(Enemy_CharacterController enemy, CombatSystem.Hit_Strength strength)
	{
        // Hits from the enemy wearing this armour are never blocked or counted as damage.
        if(armor.enemy == enemy)
        {
            return false;
        }

        if (!base.DoBlock(enemy, strength))
		{
			return false;
		}
		else
		{
			int potency = 1 + (int)strength;
			armor.DoDamage(potency * vulnerability, this);
			flashTimer = 0;
			flashing = true;
            return true;
		}
	}

	void FixedUpdate()
	{
		if(dissapear)
		{
			dissapearTimer += Time.deltaTime;
			// Alpha eases from 1 to 0 on a quarter sine wave. With dissapearTime 2, alpha is 1 at
			// 0 s, about 0.71 at 1 s and 0 from 2 s on. The object is destroyed once the timer
			// passes dissapearTime.
			float alpha = Mathf.Sin (Mathf.PI / 2 * Mathf.Max(0, 1 - dissapearTimer / dissapearTime));
			Renderer renderer = GetComponent<Renderer> ();
			renderer.material.color = new Color (renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, alpha);

			if(dissapearTimer > dissapearTime)
			{
				Destroy (gameObject);
			}
		}
		else
		{
			// Switches blocking back on at every fixed step while the piece is intact.
			blockerActive = true;
		}
	}

	void Update()
	{
		if(flashing)
		{
            reseted = false;
			flashTimer += Time.deltaTime;
			if(flashTimer >= flashTime)
			{
				flashTimer = flashTime;
				flashing = false;
			}
			Renderer renderer = GetComponent<Renderer>();
			if(renderer && renderer.material.HasProperty("_HighlightColor"))
				renderer.material.SetColor("_HighlightColor", flashColor);
		}
        else
        {
            // Clears the highlight only once after a flash ends, not on every frame.
            if (!reseted)
            {
                Renderer renderer = GetComponent<Renderer>();
                if (renderer && renderer.material.HasProperty("_HighlightColor"))
                    renderer.material.SetColor("_HighlightColor", nullColor);
            }
            reseted = true;
        }
	}
}
