/*
 * Applies a collectible character part's upgradable stats to the shared player in
 * Level_Controller, and undoes them when the part becomes collectible again. PartIsCollected sets
 * base health and the contextual face, applies the extra scrap cost multiplier and runs the unlock
 * upgrades. PartIsCollectible clears the face and removes the cost multiplier. FixedUpdate
 * multiplies the player's speedFactor by speedMod only while the player walks or runs, and divides
 * it back out in any other case; speedset and speedModified record what was applied. Walking or
 * running also restores double jump and air evade, and the getters supply upgraded jump, evade and
 * backflip values to the Telly states.
 */
using UnityEngine;

public class Telly_Controller : CollectiblePart {
    private Player_CharacterController player;

    public UpgradeInt baseHealth = new UpgradeInt(12, 4, 4, 4);

    public UpgradeFloat speedMod;
    //when the speed is modified, store the applied factor so that it can be removed
    private float speedModified;

    public UpgradeFloat jumpLength;
    public bool speedset = false;

    public CharacterState moveState, runState;

    public UpgradeFloat evadeLength, evadeSpeed, backflipLength, backflipSpeed;

    public UpgradeFloat extraScrapCostMultiplier = new UpgradeFloat(0f, 0f, 0f, 0f, 0.5f);
    private float extraScrapCostApplied = 0.0f;

    //Telly's moves
    public bool canDoubleJump = false;
    public bool canAirEvade = false;

    [SerializeField]
    private UnlockUpgrades unlockUpgrades;
    private UnlockUpgrades unlockUpgradesInstance;
    /// <summary>
    /// Instantiates the unlockUpgrades prefab on first access and parents the copy to this part, so
    /// later reads reuse that one instance.
    /// </summary>
    private UnlockUpgrades UnlockUpgrades {
        get {
            if (unlockUpgradesInstance == null) {
                unlockUpgradesInstance = Instantiate(unlockUpgrades);
                unlockUpgradesInstance.transform.parent = transform;
            }
            return unlockUpgradesInstance;
        }
    }

    public enum CharacterType { Heart, Slash, Ronin, Husky }

    [SerializeField]
    private CharacterType character;

    public CharacterType Character { get { return character; } }

    [SerializeField]
    private GameFlow.Equipment.EquipmentStorage allowedEquipmentPrefab;

    public enum Restriction { Cutscene, QuestDoctor, QuestSlash, LoadScreen }

    /// <summary>
    /// Maps each Restriction to its character rule, and throws InvalidOperationException for any
    /// value outside the enum.
    /// </summary>
    public bool AllowsPlaying(Restriction restriction) {
        switch (restriction) {
        case Restriction.Cutscene: return CanPlayCutscenes;
        case Restriction.QuestDoctor: return CanPlayDoctorQuests;
        case Restriction.QuestSlash: return CanPlaySlashQuests;
        case Restriction.LoadScreen: return CanPlayLoadingCutscenes;
        default: throw new System.InvalidOperationException("Unknown restriction '" + restriction + "'");
        }
    }

    /// <summary>
    /// Only Heart and Ronin may play Slash and Doctor quests, every type except Husky may play
    /// cutscenes, and only Heart may play loading-screen cutscenes.
    /// </summary>
    public bool CanPlaySlashQuests { get { return Character == CharacterType.Heart || Character == CharacterType.Ronin; } }
    public bool CanPlayDoctorQuests { get { return Character == CharacterType.Heart || Character == CharacterType.Ronin; } }
    public bool CanPlayCutscenes { get { return Character != CharacterType.Husky; } }
    public bool CanPlayLoadingCutscenes { get { return Character == CharacterType.Heart; } }

    public GameFlow.Equipment.EquipmentStorage AllowedEquipment { get { return allowedEquipmentPrefab; } }

    /// <summary>
    /// A new array holding all eight upgradable values is built each time this is read.
    /// </summary>
    protected override IUpgradableValue[] UpgradeValues {
        get { return new IUpgradableValue[] { speedMod, jumpLength, evadeLength, evadeSpeed, backflipLength, backflipSpeed, baseHealth, extraScrapCostMultiplier } ; }
    }

    public override void PartIsCollectible() {
        base.PartIsCollectible();
        SetCollectible();
        // Removes the cost multiplier from the player when the part becomes collectible;
        // extraScrapCostApplied is reset here.
        Level_Controller.player.LifePerPartCostMultiplier -= extraScrapCostApplied;
        extraScrapCostApplied = 0.0f;
    }

    public override void PartIsCollected() {
        Level_Controller.player.BaseHealth = (int)baseHealth;

        Level_Controller.player.contextualFace = GetComponentInChildren<CharacterFace>();

        // Any speed factor still applied is undone, so the next walk or run in FixedUpdate applies
        // speedMod from the unmodified speed.
        ReleaseSpeed();

        ApplyExtraScrapCost();

        UnlockUpgrades.ApplyUpgrades();
    }

    public void SetCollectible() {
        // Clears the player's face only if it still points to this part's face, so a face set by
        // another part stays in place.
        CharacterFace oldFace = GetComponentInChildren<CharacterFace>();
        if (Level_Controller.player.contextualFace == oldFace)
            Level_Controller.player.contextualFace = null;
    }

    private void ReleaseSpeed() {
        // Dividing by the stored speedModified rather than the current speedMod keeps the undo
        // exact even if the upgrade value has changed since it was applied.
        if (speedset) {
            Level_Controller.player.speedFactor = Level_Controller.player.speedFactor / speedModified;
            speedset = false;
        }
    }

    private void SetSpeed () {
        // The speedset guard makes the factor multiply once per walk or run period instead of on
        // every physics step.
        if (!speedset) {
            Level_Controller.player.speedFactor = Level_Controller.player.speedFactor * (float)speedMod;
            speedModified = (float)speedMod;
            speedset = true;
        }
    }

    private void ApplyExtraScrapCost() {
        float multiplier = (float)extraScrapCostMultiplier;

        // The applied amount becomes the current multiplier and only the difference reaches the
        // player; e.g. applied 0 and multiplier 0.5 adds 0.5, and a second call with 0.5 adds 0.
        float previousCost = extraScrapCostApplied;
        extraScrapCostApplied += multiplier - extraScrapCostApplied;

        Level_Controller.player.LifePerPartCostMultiplier += extraScrapCostApplied - previousCost;
    }

    private void FixedUpdate () {
        if (Level_Controller.player && Level_Controller.player.currentState) {
            // The speed bonus holds only during walk or run; any other state, a missing player or
            // a missing state releases it.
            if(Level_Controller.player.currentState.stateType == CharacterState.StateType.WALK || Level_Controller.player.currentState.stateType == CharacterState.StateType.RUN) {
                SetSpeed();
                canDoubleJump = true;
                canAirEvade = true;
            }
            else {
                ReleaseSpeed();
            }
        }
        else {
            ReleaseSpeed();
        }

        // When a fall has lasted over 3 seconds and the part moved less than 0.05 units since the
        // previous physics step, double jump is granted and forced through SetDoubleJump.
        if (Level_Controller.player && Level_Controller.player.currentState &&
            Level_Controller.player.currentState.stateType == CharacterState.StateType.FALL && Level_Controller.player.currentState.currentTimeInOperation > 3f && 
            Vector3.Distance(previousPos, transform.position) < 0.05f) {
            canDoubleJump = true;
            Level_Controller.player.SetDoubleJump();
        }

        // This is stored after the check, so the next step compares against this step's position.
        previousPos = transform.position;
    }

    private Vector3 previousPos;

    /// <summary>
    /// Each getter casts its UpgradeFloat to float for the Telly states that read it on entry.
    /// </summary>
    public float GetJumpLengths () {
        return (float)jumpLength;
    }

    public float GetEvadeLengths () {
        return (float)evadeLength;
    }

    public float GetEvadeSpeeds () {
        return (float)evadeSpeed;
    }

    public float GetBackflipLengths () {
        return (float)backflipLength;
    }

    public float GetBackflipSpeeds () {
        return (float)backflipSpeed;
    }

}
