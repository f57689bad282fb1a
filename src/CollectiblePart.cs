/*
 * Drives one body part or weapon that is either lying in the level as a pickup (isCollectible
 * true) or attached to the player. DoAwake records the rest pose of each assigned limb transform,
 * tags each limb with a Renderable_Part that points back here, and makes sure a trigger sphere
 * exists. While the part is a pickup, Update wobbles and blinks it and OnTriggerEnter hands it to
 * PickupCall once a short delay has passed. Once the part is owned, Update builds NGUI widgets
 * that DrawGUI positions each frame. Level, accumulated XP and scrap health all come from the
 * UpgradeManager, which is filled through the UpgradeValues override. Scuttle turns the part into
 * health for the player.
 */
using UnityEngine;
using Camera_GUI.GUI.HUD;
using QuavoVio.Extensions;

public class CollectiblePart : MonoBehaviour, ISpawnable
{
	/// <summary>
	/// WEAPON parts are cast to CollectibleWeapon on pickup. DEFAULT parts scuttle differently:
	/// they cut max health instead of healing and are not destroyed.
	/// </summary>
	public enum PartType
	{
		HEAD,
		BODY,
		ARM,
		LEG,
		DEFAULT,
		WEAPON
	};
	
	/// <summary>
	/// Set in the inspector and exposed read-only through DangerLevel.
	/// </summary>
	[SerializeField]
	private int dangerLevel;
	public int DangerLevel
	{
		get { return dangerLevel; }
	}
	public PartType partType = PartType.DEFAULT;
	
	/// <summary>
	/// DoAwake calls SetPart(this) on each entry. The array must not be null, or the foreach
	/// throws.
	/// </summary>
	public CharacterState[] StateList;

	
	public bool hasBeenCollected = false;
	
	/// <summary>
	/// If left unassigned, InitializeUpgradeManager fills it from this GameObject. If none is found
	/// there, that method throws.
	/// </summary>
	public UpgradeManager upgradeManager;
	/// <summary>
	/// True while the part is a loose pickup. It chooses the Update branch, and it makes Owner
	/// return null.
	/// </summary>
	public bool isCollectible = true;
	
	[SerializeField]
	private bool scuttleAllowed = true;
	/// <summary>
	/// Checks run in order. A cleared scuttleAllowed always wins, and a loose pickup is always
	/// allowed. Any attached part other than the player's defaultWeapon is allowed. The default
	/// weapon is allowed only when either hand holds a weapon whose IsPrimary is true.
	/// </summary>
	public virtual bool CanBeScuttled
	{
		get
		{
			if (!scuttleAllowed)
				return false;
			
			if (isCollectible)
				return true;
			
			Player_CharacterController help = Level_Controller.player;
			if (help.defaultWeapon != this)
				return true;
			
			return (help.leftWeapon != null && help.leftWeapon.IsPrimary) || (help.rightWeapon != null && help.rightWeapon.IsPrimary);
		}
	}
	
	/// <summary>
	/// Undoes the lock that Scuttle sets on DEFAULT parts.
	/// </summary>
	public void ForceScuttle()
	{
		scuttleAllowed = true;
	}
	
	public bool disableOthers = true;
	/// <summary>
	/// Cache filled lazily by the Owner property.
	/// </summary>
	Player_CharacterController owner;
	
	/// <summary>
	/// A null or empty array means the part may spawn in every level.
	/// </summary>
	[SerializeField]
	private LevelLoader.Level[] spawnInLevels;
	
	/// <summary>
	/// Starting value for ScrapHealth, before upgrade costs and the multiplier.
	/// </summary>
	public int baseCost = 2;
	
	public Texture[] offTextures;
	public Texture[] onTextures;
	public Material[] onOffMaterials;
	
	/// <summary>
	/// While true, OnTriggerEnter ignores contacts and Update blinks the renderers. It is cleared
	/// once timePassed exceeds timeToEnable.
	/// </summary>
	public bool isWaitingToEnable = true;
	/// <summary>
	/// Delay in seconds before a fresh pickup can be taken.
	/// </summary>
	private float timeToEnable = 1.5f;
	/// <summary>
	/// Period of the blink. sin(2πt/0.2) completes one on/off cycle every 0.2 s.
	/// </summary>
	private float flipTime = 0.2f;
	
	/// <summary>
	/// Wobble amplitude along transform.up, one cycle per second.
	/// </summary>
	private float wobbleAmmount = 0.1f;
	
	public Transform part_head;
	public Transform part_upperBody;
	public Transform part_lowerBody;
	public Transform part_rightForeArm;
	public Transform part_rightArm;
	public Transform part_rightHand;
	public Transform part_rightLeg;
	public Transform part_rightForeLeg;
	public Transform part_rightFoot;
	public Transform part_leftForeArm;
	public Transform part_leftArm;
	public Transform part_leftHand;
	public Transform part_leftLeg;
	public Transform part_leftForeLeg;
	public Transform part_leftFoot;
	
	Vector3 originalPosition;
	
	/// <summary>
	/// Rest local poses captured in DoAwake. SetCollectible restores them, and Update offsets the
	/// positions by the wobble.
	/// </summary>
	Vector3 position_part_head;
	Vector3 position_part_upperBody;
	Vector3 position_part_lowerBody;
	Vector3 position_part_rightForeArm;
	Vector3 position_part_rightArm;
	Vector3 position_part_rightHand;
	Vector3 position_part_rightLeg;
	Vector3 position_part_rightForeLeg;
	Vector3 position_part_rightFoot;
	Vector3 position_part_leftForeArm;
	Vector3 position_part_leftArm;
	Vector3 position_part_leftHand;
	Vector3 position_part_leftLeg;
	Vector3 position_part_leftForeLeg;
	Vector3 position_part_leftFoot;
	
	Quaternion rotation_part_head;
	Quaternion rotation_part_upperBody;
	Quaternion rotation_part_lowerBody;
	Quaternion rotation_part_rightForeArm;
	Quaternion rotation_part_rightArm;
	Quaternion rotation_part_rightHand;
	Quaternion rotation_part_rightLeg;
	Quaternion rotation_part_rightForeLeg;
	Quaternion rotation_part_rightFoot;
	Quaternion rotation_part_leftForeArm;
	Quaternion rotation_part_leftArm;
	Quaternion rotation_part_leftHand;
	Quaternion rotation_part_leftLeg;
	Quaternion rotation_part_leftForeLeg;
	Quaternion rotation_part_leftFoot;
	
	
	
	public string descriptor;
	public Texture2D upperPickupMessage;
	
	/// <summary>
	/// Seconds since the last state change. SetCollectible, SetCollected and the first owned frame
	/// reset it to zero.
	/// </summary>
	public float timePassed;
	
	// NGUI
	protected UIWidget[] widgets = null; // {Main, Level1, Level2, Level3}
	
	/// <summary>
	/// Created in DoAwake from Resources and parented here. OnTriggerEnter moves it to the
	/// collider's position.
	/// </summary>
	public GameObject indicator;
	public Texture2D indicatorTexture;
	
	[SerializeField]
	private string unlockQuest = string.Empty;
	
	private SphereCollider sphereColl;
	/// <summary>
	/// True while the NGUI widgets exist. Update sets it on the first owned frame and clears it
	/// when the part becomes a pickup again.
	/// </summary>
	private bool initialized;
	public string UnlockQuest
	{
		get { return unlockQuest; }
	}
	
	public bool IsUnlocked
	{
		get
		{
			return string.IsNullOrEmpty(UnlockQuest)
				|| GameFlow.Quests.QuestSystem.IsQuestComplete(UnlockQuest);
		}
	}
	
	/// <summary>
	/// Linear scan of spawnInLevels. For example, with the list {A, B}, level B returns true and
	/// level C returns false.
	/// </summary>
	public bool CanSpawnInLevel(LevelLoader.Level level)
	{
		if (spawnInLevels == null || spawnInLevels.Length == 0)
			return true;
		
		for (int i = 0; i < spawnInLevels.Length; ++i)
		{
			if (level == spawnInLevels[i])
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns null while the part is a pickup. Otherwise it finds the nearest
	/// Player_CharacterController among the ancestors and keeps that result for later calls.
	/// </summary>
	private Player_CharacterController Owner
	{
		get
		{
			if (isCollectible)
				return null;
			
			if (owner == null)
			{
				owner = this.GetComponentInAncestor<Player_CharacterController>();
			}
			
			return owner;
		}
	}
	
	/// <summary>
	/// Example: baseCost 2 plus acquired upgrade costs 3 and 5 gives 10. With a multiplier of 1.5
	/// the result is 15; the int cast truncates any fraction. Without an owner, the multiplier of
	/// Level_Controller.player is used.
	/// </summary>
	public int ScrapHealth
	{
		get
		{
			int health = baseCost + GetAccumulatedXP();
			
			if (Owner)
				return (int) (health * Owner.LifePerPartCostMultiplier);
			return (int) (health * Level_Controller.player.LifePerPartCostMultiplier);
		}
	}
	
	private void Awake()
	{
		DoAwake();
	}

	void OnEnable()
	{
		DoOnEnable();
	}

	/// <summary>
	/// Runs only in the editor outside play mode, so inspector edits re-register the upgrade
	/// values.
	/// </summary>
	void OnValidate()
	{
		if (!Application.isPlaying)
		{
			DoOnValidate();
		}
	}

	/// <summary>
	/// Registers the upgrade values every time the component is enabled. It throws if no
	/// UpgradeManager can be found.
	/// </summary>
	protected virtual void DoOnEnable()
	{
		InitializeUpgradeManager();
	}

	protected virtual void DoOnValidate()
	{
		InitializeUpgradeManager();
	}

	/// <summary>
	/// Adds four fully transparent sprites to the shared NGUI panel: index 0 is the main icon and
	/// 1–3 are level pips. GUI_NGUI_Manager._instance must exist; Update checks this before
	/// calling.
	/// </summary>
	public virtual void InitializeWidgets()
	{
		widgets = new UIWidget[4];
		
		for (int i = 0; i < widgets.Length; ++i)
		{
			UISprite widget = NGUITools.AddWidget<UISprite>(GUI_NGUI_Manager._instance.panel.gameObject);
			widget.color = new Color(1f, 1f, 1f, 0f);
			widget.depth = 0;
			widget.atlas = GUI_NGUI_Manager._instance.atlas;
			widgets[i] = widget;
		}
	}

	protected virtual void DoAwake()
	{
		originalPosition = transform.position;
		
		// The loaded prefab is instantiated and centred on this part.
		indicator = Instantiate(Resources.Load("UtilityElements/CharacterAndParts/CollectibleIndicator")) as GameObject;
		indicator.transform.parent = this.transform;
		indicator.transform.localPosition = Vector3.zero;
		
		// A trigger sphere is added only when none exists. An existing SphereCollider keeps its
		// own isTrigger setting.
		if (!(this).GetComponent<SphereCollider>())
		{
			gameObject.AddComponent<SphereCollider> ();
			gameObject.GetComponent<SphereCollider>().isTrigger = true;
		}
		
		sphereColl = GetComponent<SphereCollider>();
		
		// indicatorTexture also names the sprite in DrawGUI and the pickup counter key, so it must
		// be assigned.
		indicator.GetComponent<CollectibleIndicator>().SetTextures(indicatorTexture);
		
		// Each present limb gets a Renderable_Part whose collectible_Part is this transform, so
		// SetCollectible can find and reclaim it. Its local pose becomes the rest pose.
		if (part_head != null)
		{
			part_head.gameObject.AddComponent<Renderable_Part> ();
			part_head.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;
			
			position_part_head = part_head.localPosition;
			rotation_part_head = part_head.localRotation;
		}

		if (part_upperBody != null)
		{
			part_upperBody.gameObject.AddComponent<Renderable_Part> ();
			part_upperBody.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_upperBody = part_upperBody.localPosition;
			rotation_part_upperBody = part_upperBody.localRotation;
		}

		if (part_lowerBody != null)
		{
			part_lowerBody.gameObject.AddComponent<Renderable_Part> ();
			part_lowerBody.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_lowerBody = part_lowerBody.localPosition;
			rotation_part_lowerBody = part_lowerBody.localRotation;
		}

		if (part_rightForeArm != null)
		{
			part_rightForeArm.gameObject.AddComponent<Renderable_Part> ();
			part_rightForeArm.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_rightForeArm = part_rightForeArm.localPosition;
			rotation_part_rightForeArm = part_rightForeArm.localRotation;
		}

		if (part_rightArm != null)
		{
			part_rightArm.gameObject.AddComponent<Renderable_Part> ();
			part_rightArm.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_rightArm = part_rightArm.localPosition;
			rotation_part_rightArm = part_rightArm.localRotation;
		}

		if (part_rightHand != null)
		{
			part_rightHand.gameObject.AddComponent<Renderable_Part> ();
			part_rightHand.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_rightHand = part_rightHand.localPosition;
			rotation_part_rightHand = part_rightHand.localRotation;
		}

		if (part_rightLeg != null)
		{
			part_rightLeg.gameObject.AddComponent<Renderable_Part> ();
			part_rightLeg.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_rightLeg = part_rightLeg.localPosition;
			rotation_part_rightLeg = part_rightLeg.localRotation;
		}

		if (part_rightForeLeg != null)
		{
			part_rightForeLeg.gameObject.AddComponent<Renderable_Part> ();
			part_rightForeLeg.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_rightForeLeg = part_rightForeLeg.localPosition;
			rotation_part_rightForeLeg = part_rightForeLeg.localRotation;
		}

		if (part_rightFoot != null)
		{
			part_rightFoot.gameObject.AddComponent<Renderable_Part> ();
			part_rightFoot.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_rightFoot = part_rightFoot.localPosition;
			rotation_part_rightFoot = part_rightFoot.localRotation;
		}

		if (part_leftForeArm != null)
		{
			part_leftForeArm.gameObject.AddComponent<Renderable_Part> ();
			part_leftForeArm.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_leftForeArm = part_leftForeArm.localPosition;
			rotation_part_leftForeArm = part_leftForeArm.localRotation;
		}

		if (part_leftArm != null)
		{
			part_leftArm.gameObject.AddComponent<Renderable_Part> ();
			part_leftArm.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_leftArm = part_leftArm.localPosition;
			rotation_part_leftArm = part_leftArm.localRotation;
		}

		if (part_leftHand != null)
		{
			part_leftHand.gameObject.AddComponent<Renderable_Part> ();
			part_leftHand.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_leftHand = part_leftHand.localPosition;
			rotation_part_leftHand = part_leftHand.localRotation;
		}

		if (part_leftLeg != null)
		{
			part_leftLeg.gameObject.AddComponent<Renderable_Part> ();
			part_leftLeg.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_leftLeg = part_leftLeg.localPosition;
			rotation_part_leftLeg = part_leftLeg.localRotation;
		}

		if (part_leftForeLeg != null)
		{
			part_leftForeLeg.gameObject.AddComponent<Renderable_Part> ();
			part_leftForeLeg.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_leftForeLeg = part_leftForeLeg.localPosition;
			rotation_part_leftForeLeg = part_leftForeLeg.localRotation;
		}

		if (part_leftFoot != null)
		{
			part_leftFoot.gameObject.AddComponent<Renderable_Part> ();
			part_leftFoot.gameObject.GetComponent<Renderable_Part>().collectible_Part = transform;

			position_part_leftFoot = part_leftFoot.localPosition;
			rotation_part_leftFoot = part_leftFoot.localRotation;
		}
		// Hands this part to each CharacterState in StateList.
		foreach (CharacterState state in StateList)
		{
			state.SetPart(this);
		}
	}
	
	/// <summary>
	/// Turns an attached part back into a pickup at world position pos. The hook runs first, then
	/// limbs are restored, renderers re-enabled, the trigger re-armed, and the part detached.
	/// </summary>
	public void SetCollectible(Vector3 pos)
	{
		PartIsCollectible();
		isCollectible = true;
		hasBeenCollected = true;
		// Re-parents each limb under this part and restores the rest pose captured in DoAwake.
		if(part_head != null){
			part_head.transform.parent = transform;
			part_head.localPosition = position_part_head;
			part_head.localRotation = rotation_part_head;
		}
		if (part_upperBody != null)
		{
			part_upperBody.transform.parent = transform;
			part_upperBody.localPosition = position_part_upperBody;
			part_upperBody.localRotation = rotation_part_upperBody;
		}
		if(part_lowerBody != null){
			part_lowerBody.transform.parent = transform;
			part_lowerBody.localPosition = position_part_lowerBody;
			part_lowerBody.localRotation = rotation_part_lowerBody;
		}
		if(part_rightForeArm != null){
			part_rightForeArm.transform.parent = transform;
			part_rightForeArm.localPosition = position_part_rightForeArm;
			part_rightForeArm.localRotation = rotation_part_rightForeArm;
		}
		if(part_rightArm != null){
			part_rightArm.transform.parent = transform;
			part_rightArm.localPosition = position_part_rightArm;
			part_rightArm.localRotation = rotation_part_rightArm;
		}
		if(part_rightHand != null){
			part_rightHand.transform.parent = gameObject.transform;
			part_rightHand.localPosition = position_part_rightHand;
			part_rightHand.localRotation = rotation_part_rightHand;
		}
		if(part_rightLeg != null){
			part_rightLeg.transform.parent = transform;
			part_rightLeg.localPosition = position_part_rightLeg;
			part_rightLeg.localRotation = rotation_part_rightLeg;
		}
		if(part_rightForeLeg != null){
			part_rightForeLeg.transform.parent = transform;
			part_rightForeLeg.localPosition = position_part_rightForeLeg;
			part_rightForeLeg.localRotation = rotation_part_rightForeLeg;
		}
		if(part_rightFoot != null){
			part_rightFoot.transform.parent = transform;
			part_rightFoot.localPosition = position_part_rightFoot;
			part_rightFoot.localRotation = rotation_part_rightFoot;
		}
		if(part_leftForeArm != null){
			part_leftForeArm.transform.parent = transform;
			part_leftForeArm.localPosition = position_part_leftForeArm;
			part_leftForeArm.localRotation = rotation_part_leftForeArm;
		}
		if(part_leftArm != null){
			part_leftArm.transform.parent = transform;
			part_leftArm.localPosition = position_part_leftArm;
			part_leftArm.localRotation = rotation_part_leftArm;
		}
		if(part_leftHand != null){
			part_leftHand.transform.parent = transform;
			part_leftHand.localPosition = position_part_leftHand;
			part_leftHand.localRotation = rotation_part_leftHand;
		}
		if(part_leftLeg != null){
			part_leftLeg.transform.parent = transform;
			part_leftLeg.localPosition = position_part_leftLeg;
			part_leftLeg.localRotation = rotation_part_leftLeg;
		}
		if(part_leftForeLeg != null){
			part_leftForeLeg.transform.parent = transform;
			part_leftForeLeg.localPosition = position_part_leftForeLeg;
			part_leftForeLeg.localRotation = rotation_part_leftForeLeg;
		}
		if(part_leftFoot != null){
			part_leftFoot.transform.parent = transform;
			part_leftFoot.localPosition = position_part_leftFoot;
			part_leftFoot.localRotation = rotation_part_leftFoot;
		}
		
		// Each direct child carrying a Renderable_Part gets all of its renderers enabled. It is
		// then parented to the transform stored in that Renderable_Part.
		foreach (Transform child in transform)
		{
			if((child).GetComponent<Renderable_Part>()){ // turn on all the renderers
				foreach (Renderer renderer in child.GetComponentsInChildren<Renderer>()) {
					renderer.enabled = true;
				}
				child.parent = child.GetComponent<Renderable_Part>().collectible_Part; // put them back into the collectible
			}
		}
		
		// Re-arms the trigger and restarts the 1.5 s blink and pickup delay.
		sphereColl.enabled = true;
		isWaitingToEnable = true;
		timePassed = 0;


        // Detaching first makes pos a world position rather than one relative to the player.
        transform.parent = null;
        transform.position = pos;
	}

	/// <summary>
	/// Hook called at the start of SetCollectible; the base version does nothing.
	/// </summary>
	public virtual void PartIsCollectible()
	{
		
	}
	/// <summary>
	/// Hook called at the end of SetCollected; the base version does nothing.
	/// </summary>
	public virtual void PartIsCollected()
	{
		
	}
	
	/// <summary>
	/// Reads the persistent pickup counter, keyed by the indicator texture name plus a fixed
	/// suffix.
	/// </summary>
	public int TimesPickedUp
	{
		get
		{
			return GameFlow.Unlocks.Unlock_System.GetUnlock(indicatorTexture.name + "{PickedUp}").unlock_value;
		}
	}
	
	/// <summary>
	/// Disables the trigger so later contacts do nothing, resets the timer, and increments the same
	/// counter that TimesPickedUp reads.
	/// </summary>
	public void SetCollected()
	{
		isWaitingToEnable = true;
		sphereColl.enabled = false;
		timePassed = 0;
		
		GameFlow.Unlocks.Unlock_System.IncrementUnlock(indicatorTexture.name + "{PickedUp}", true);
		PartIsCollected();
	}

	void Update()
	{
		if (isCollectible)
		{
			timePassed += Time.deltaTime;
			
			// Example: at t = 0.25 s, sin(π/2) = 1, so each limb is raised by 0.1 × up. At t =
			// 0.75 s it is lowered by the same amount.
			Vector3 wobbleVector = wobbleAmmount * this.transform.up * Mathf.Sin(2.0f * Mathf.PI * timePassed);
			
			if(part_head != null){
				part_head.localPosition = position_part_head + wobbleVector;
			}
			if (part_upperBody != null)
			{
				part_upperBody.localPosition = position_part_upperBody + wobbleVector;
			}
			if(part_lowerBody != null){
				part_lowerBody.localPosition = position_part_lowerBody + wobbleVector;
			}
			if(part_rightForeArm != null){
				part_rightForeArm.localPosition = position_part_rightForeArm + wobbleVector;
			}
			if(part_rightArm != null){
				part_rightArm.localPosition = position_part_rightArm + wobbleVector;
			}
			if(part_rightHand != null){
				part_rightHand.localPosition = position_part_rightHand + wobbleVector;
			}
			if(part_rightLeg != null){
				part_rightLeg.localPosition = position_part_rightLeg + wobbleVector;
			}
			if(part_rightForeLeg != null){
				part_rightForeLeg.localPosition = position_part_rightForeLeg + wobbleVector;
			}
			if(part_rightFoot != null){
				part_rightFoot.localPosition = position_part_rightFoot + wobbleVector;
			}
			if(part_leftForeArm != null){
				part_leftForeArm.localPosition = position_part_leftForeArm + wobbleVector;
			}
			if(part_leftArm != null){
				part_leftArm.localPosition = position_part_leftArm + wobbleVector;
			}
			if(part_leftHand != null){
				part_leftHand.localPosition = position_part_leftHand + wobbleVector;
			}
			if(part_leftLeg != null){
				part_leftLeg.localPosition = position_part_leftLeg + wobbleVector;
			}
			if(part_leftForeLeg != null){
				part_leftForeLeg.localPosition = position_part_leftForeLeg + wobbleVector;
			}
			if(part_leftFoot != null){
				part_leftFoot.localPosition = position_part_leftFoot + wobbleVector;
			}
			
			
			// Once 1.5 s have passed, blinking stops and every grandchild that has its own
			// Renderer is shown again.
			if ((timePassed > timeToEnable) && isWaitingToEnable) {
				isWaitingToEnable = false;
				foreach (Transform child in transform)
				{
					foreach (Transform grandchild in child)
					{
						if((grandchild).GetComponent<Renderer>() && grandchild.GetComponentInChildren<Renderer>()){
							grandchild.GetComponentInChildren<Renderer>().enabled = true; // turn on the renderer
						}
					}
				}
			} else if (isWaitingToEnable) {

				// For t = 0.05 s, the wave is sin(π/2) = 1, so limb renderers are hidden and the
				// indicator is shown. For t = 0.15 s, the wave is −1 and the two swap, so limbs
				// and indicator alternate.
				float sinusoidalWave = Mathf.Sin(2.0f * Mathf.PI * timePassed / flipTime);

				foreach (Transform child in transform)
				{
					if((child).GetComponent<Renderable_Part>()){ // turn off the renderable parts
						foreach (Transform grandchild in child)
						{
							if((grandchild).GetComponent<Renderer>()){
								if (sinusoidalWave > 0) {
									if(grandchild.GetComponentInChildren<Renderer>()){
										grandchild.GetComponentInChildren<Renderer>().enabled = false;
									}
								} else {
									if(grandchild.GetComponentInChildren<Renderer>()){
										grandchild.GetComponentInChildren<Renderer>().enabled = true;
									}}
								}
							}
						}
					
					if((child).GetComponent<CollectibleIndicator>()){ // turn off only the renderers in the big texture indicator
						foreach (Transform grandchild in child)
						{
							if((grandchild).GetComponent<Renderer>()){
								if (sinusoidalWave <= 0) {
									grandchild.GetComponentInChildren<Renderer>().enabled = false;

								} else {
									grandchild.GetComponentInChildren<Renderer>().enabled = true;
								}
							}
						}
					}
				}
			}
			
			
			
			
			// Becoming a pickup again drops any HUD widgets built while the part was owned.
			if(initialized == true)
			{
				DestroyWidgets();
				initialized = false;
			}
		}
		else // collectible != true
		{
			// Runs once per owned period, after the NGUI manager exists. It builds the widgets,
			// restarts the timer, and hides indicator renderers other than particle systems.
			if (GUI_NGUI_Manager._instance != null && !initialized)
			{
				InitializeWidgets();
				initialized = true;
				timePassed = 0;
				
				foreach (Transform child in transform)
				{
					if((child).GetComponent<CollectibleIndicator>()){ // turn off all the renderers in the indicator
						foreach (Transform grandchild in child)
						{
							if((grandchild).GetComponent<Renderer>() && !(grandchild).GetComponent<ParticleSystem>()){
								
								grandchild.GetComponentInChildren<Renderer>().enabled = false;
							}
						}
					}
				}
			}
		}
		
		// Subclass drawing hook, called every frame in both states.
		UpdateDrawPart();
	}

	/// <summary>
	/// Ignored while isWaitingToEnable is set. A part marked WEAPON must actually be a
	/// CollectibleWeapon, or the cast throws InvalidCastException.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (!isWaitingToEnable)
		{
			indicator.transform.position = GetComponent<Collider>().gameObject.transform.position;
			if (partType == PartType.WEAPON)
			{
				PickupCall.PickupWeapon((CollectibleWeapon)this);
			} 
			else 
			{
				//Pickup Body Part
				PickupCall.PickupBodypart(this);
			}
		}
	}
	
	/// <summary>
	/// Passes this part to the level's player.
	/// </summary>
	public void SetPart()
	{
		Level_Controller.player.SetNewPart(this);
	}
	/// <summary>
	/// Physics-rate hook for subclasses.
	/// </summary>
	void FixedUpdate()
	{
		UpdatePart();
	}

	public virtual void UpdatePart()
	{
		
	}
	
	public virtual void UpdateDrawPart()
	{
	}
	
	/// <summary>
	/// Converts a screen rect to panel coordinates centred on the screen. Example: rect (100, 50,
	/// 64, 64) on a 1920×1080 screen gives x −860 and y −540 + 114 = −426. Alpha is time ×
	/// globalHUDAlpha.
	/// </summary>
	public virtual void DrawGUI(Rect rect, float time)
	{
		if (widgets != null)
		{
			// Main Button
			widgets[0].SetRect(-Screen.width/2 + rect.x, -Screen.height/2 + (rect.y + rect.height), rect.width, rect.height);
			widgets[0].width = (int) rect.width;
			widgets[0].height = (int) rect.height;
			Color col = Color.white;
			col.a = time * Game_Controller.globalHUDAlpha;
			widgets[0].color = col;
			UISprite main = (UISprite) widgets[0];
			main.spriteName = indicatorTexture.name;
			
			// Pips are a third of the icon height, for example 64 / 3 ≈ 21.3.
			DrawLevelIndicator(rect, col.a, rect.height / 3f);
		}
	}
	
	public virtual void EraseGUI(Rect rect, float time)
	{
		if (widgets != null)
		{
			foreach (UIWidget widget in widgets)
			{
				Color col = Color.white;
				col.a = 0;
				widget.color = col;
			}
		}
	}
	
	/// <summary>
	/// Shows one pip per acquired level, stepping left from the rect's right edge by size each.
	/// Pips above the current level are made transparent.
	/// </summary>
	public void DrawLevelIndicator(Rect rect, float amm, float size)
	{
		// Level 1
		if (GetLevel() >= 1)
		{
			// Set widget and Texture
			widgets[1].SetRect(rect.x + rect.width - size*1, rect.y + rect.height - size*1, size, size);
			widgets[1].width = (int) size;
			widgets[1].height = (int) size;
			widgets[1].color = new Color(1, 1, 1, amm);
			UISprite lvl1 = (UISprite) widgets[1];
			lvl1.spriteName = GUI_HUD.Instance.levelIndicatorTexture.name;
		}
		else
		{
			widgets[1].color = new Color(1, 1, 1, 0);
		}
		
		// Leve 2
		if (GetLevel() >= 2)
		{
			// Set widget and Texture
			widgets[2].SetRect(rect.x + rect.width - size*2, rect.y + rect.height - size*1, size, size);
			widgets[2].width = (int) size;
			widgets[2].height = (int) size;
			widgets[2].color = new Color(1, 1, 1, amm);
			UISprite lvl2 = (UISprite) widgets[2];
			lvl2.spriteName = GUI_HUD.Instance.levelIndicatorTexture.name;
		}
		else
		{
			widgets[2].color = new Color(1, 1, 1, 0);
		}
		
		// Level 3
		if (GetLevel() >= 3)
		{
			// Set widget and Texture
			widgets[3].SetRect(rect.x + rect.width - size*3, rect.y + rect.height - size*1, size, size);
			widgets[3].width = (int) size;
			widgets[3].height = (int) size;
			widgets[3].color = new Color(1, 1, 1, amm);
			UISprite lvl3 = (UISprite) widgets[3];
			lvl3.spriteName = GUI_HUD.Instance.levelIndicatorTexture.name;
		}
		else
		{
			widgets[3].color = new Color(1, 1, 1, 0);
		}
		
	}
	
	
	/// <summary>
	/// Counts acquired upgrades. For example, three upgrades with two acquired give level 2.
	/// </summary>
	public int GetLevel()
	{
		int level = 0;
		foreach (UpgradeInfo info in upgradeManager.Upgrades)
		{
			if (info.Acquired)
				level += 1;
		}
		return level;
	}

	/// <summary>
	/// Counts all upgrades, acquired or not.
	/// </summary>
	public int GetMaxLevel()
	{
		int level = 0;
		foreach (UpgradeInfo info in upgradeManager.Upgrades)
		{
			level += 1;
		}
		return level;
	}
	
	/// <summary>
	/// Sums Cost over acquired upgrades only. ScrapHealth uses this total.
	/// </summary>
	public int GetAccumulatedXP()
	{
		int xp = 0;
		foreach (UpgradeInfo info in upgradeManager.Upgrades)
		{
			if (info.Acquired)
				xp += info.Cost;
		}
		return xp;
	}
	
	
	
	/// <summary>
	/// Base version adds no damage; subclasses override it.
	/// </summary>
	public virtual int AttackHit(Enemy_CharacterController enemy)
	{
		return 0;
	}
	
	public virtual int AttackHit(Enemy_Shot shot)
	{
		return 0;
	}
	
	public virtual void EnemyHurt(Enemy_CharacterController enemy, int damage, bool dead = false)
	{
		
	}

	/// <summary>
	/// Base version passes the hit strength through unchanged.
	/// </summary>
	public virtual CombatSystem.Hit_Strength HitByAttack(CombatSystem.Hit_Strength strength)
	{
		return strength;
	}

	/// <summary>
	/// Subclasses must override this. The base version logs a warning and registers nothing.
	/// </summary>
	protected virtual IUpgradableValue[] UpgradeValues
	{
		get
		{
			Debug.LogWarning("You must override property UpgradeValues from CollectiblePart in " + name);
			return new IUpgradableValue[0];
		}
	}

	/// <summary>
	/// Looks up a missing UpgradeManager on this GameObject, throws if there is still none, then
	/// registers this part's upgradable values.
	/// </summary>
	protected void InitializeUpgradeManager()
	{
		if (upgradeManager == null)
		{
			upgradeManager = GetComponent<UpgradeManager>();
		}

		if (upgradeManager == null)
			throw new System.InvalidOperationException(name + " does not have a properly initialized UpgradeManager.");

		upgradeManager.RegisterValues(UpgradeValues);
	}
	
	/// <summary>
	/// Does nothing when the NGUI manager is gone, in which case widgets stays set.
	/// </summary>
	protected virtual void DestroyWidgets()
	{
		if (widgets != null && GUI_NGUI_Manager._instance != null)
		{
			foreach (UIWidget widget in widgets)
			{
				GUI_NGUI_Manager._instance.panel.RemoveWidget(widget);
				GameObject.Destroy(widget);
			}
			widgets = null;
		}
	}
	
	/// <summary>
	/// Releases the widgets before the subclass hook runs.
	/// </summary>
	void OnDestroy()
	{
		DestroyWidgets();
		
		DoDestroy();
	}
	
	protected virtual void DoDestroy()
	{
	}

    /// <summary>
    /// DoPreScuttle runs before the permission check, so it can change what CanBeScuttled reports.
    /// The method throws if scuttling is not allowed.
    /// </summary>
    public void Scuttle()
    {
		DoPreScuttle();
		
		if (CanBeScuttled == false)
			throw new System.InvalidOperationException("Scuttling of part '" + gameObject.name + "' is not allowed");
		
        if (this.partType != PartType.DEFAULT)
        {
            Player_CharacterController player = Level_Controller.player;
            int ScrapLife = ScrapHealth;

			int missingHealth = player.HealthMissing;
			// Example with ScrapLife 10: missing health 0 or 8 raises max health by 2, while
			// missing 9 does not. The heal then follows.
			if (missingHealth == 0 || missingHealth <= ScrapLife - 2)
				player.ModifyMaxHealth(2);

            player.CurrentHealth += ScrapLife;
			
			// Owner is non-null only for attached parts, so part removal and the scrapped event
			// happen only then.
			if (Owner != null)
			{
				player.RemovePart(this);

				if (player.contextualFace != null)
				{
					player.contextualFace.SetOff();
				}

				Cinematics.Events.WaitForScrapOrDeath.Scrapped(ScrapLife);
			}
			
            // Any non-DEFAULT part is destroyed after healing.
            Destroy(gameObject);
        }
		else
		{
			// A DEFAULT part cannot be scuttled again until ForceScuttle. Max health drops to 2;
			// for example, MaxHealth 10 gives ModifyMaxHealth(−8).
			scuttleAllowed = false;
			Level_Controller.player.ModifyMaxHealth(-Level_Controller.player.MaxHealth + 2);
		}
    }
	
	protected virtual void DoPreScuttle()
	{
	}
}
