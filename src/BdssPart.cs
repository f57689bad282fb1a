/*
 * Collectible part that grows a trigger volume around the player and, while attached, grants
 * damage boost and hit resistances scaled by the count of living enemies inside it, plus a capped
 * speed factor while the player's state is one of statesToSlow. Each boost is applied by a Set
 * method that records the exact amount given and undone by a matching Release method, both guarded
 * by a flag so neither applies twice. When the enemy count changes, all boosts are released and
 * reapplied with the new count.
 */
using UnityEngine;

public class BdssPart : CollectiblePart {
    public UpgradeFloat radious;
    public UpgradeInt dmBoost;
    private bool damageSet;
    private int damageBoostGiven;
    public UpgradeInt resistance;
    private bool resistanceSet;
    private int resistanceBoostGiven;
    public UpgradeFloat speedBoost;
    private bool hasGivenSpeedBoost;
    private float speedfactorgiven;
    public float maxSpeedBoost = 1.25f;

    public BdssTrigger bdssTrigger;
    private float interpolationSpeed = 10f;
    private float currentScale;
    [EnumFlags]
    [SerializeField]
    public CharacterState.StateType statesToSlow;

    //Other variables
    private int validEnemies = 0;

    protected override IUpgradableValue[] UpgradeValues {
        get {
            return new IUpgradableValue[]{dmBoost, resistance, speedBoost, radious};
        }
    }

    public override void PartIsCollectible ()
    {
        // Both collection transitions remove every boost this part has applied.
        ReleaseResistance ();
        ReleaseSpeed ();
        ReleaseStrength ();
    }

    public override void PartIsCollected ()
    {
        ReleaseResistance ();
        ReleaseSpeed ();
        ReleaseStrength ();
    }

    public override void UpdatePart ()
    {
        base.UpdatePart ();

        if (!isCollectible) {
            // The trigger's scale eases toward radious by ten times the frame time per frame,
            // about a sixth of the remaining gap each frame at 60 fps.
            currentScale = Mathf.Lerp (currentScale, radious, interpolationSpeed * Time.deltaTime);
            int previousEnemies = validEnemies;
            validEnemies = bdssTrigger.GetNumberEnemies ();
            if (previousEnemies != validEnemies) {
                // Release must come before Set, because the Set methods do nothing while their
                // flag is still true.
                ReleaseResistance ();
                ReleaseSpeed ();
                ReleaseStrength ();

                SetResistance ();
                SetStrength ();

                if (FlagsHelper.IsSet (statesToSlow, Level_Controller.player.currentState.stateType)) {
                    SetSpeed ();
                }
            }

            // Keeps the speed boost in step with the player's state between count changes.
            if (hasGivenSpeedBoost && !FlagsHelper.IsSet (statesToSlow, Level_Controller.player.currentState.stateType)) {
                ReleaseSpeed ();
            } else if (!hasGivenSpeedBoost && FlagsHelper.IsSet (statesToSlow, Level_Controller.player.currentState.stateType)) {
                SetSpeed ();
            }
        } else {
            currentScale = Mathf.Lerp (currentScale, 0f, interpolationSpeed * Time.deltaTime);
            ReleaseResistance ();
            ReleaseSpeed ();
            ReleaseStrength ();
        }

        bdssTrigger.transform.localScale = Vector3.one * currentScale;
    }

    private void ReleaseSpeed () {
        if (hasGivenSpeedBoost) {
            hasGivenSpeedBoost = false;
            Level_Controller.player.speedFactor /= speedfactorgiven;
        }
    }

    private void SetSpeed () {
        if (!hasGivenSpeedBoost) {
            hasGivenSpeedBoost = true;
            // Each enemy adds speedBoost - 1; with speedBoost 1.1 and three enemies that is 1.3,
            // capped to the default maxSpeedBoost of 1.25. With no enemies the factor is 1.
            speedfactorgiven = Mathf.Min (((float) speedBoost - 1) * validEnemies + 1, maxSpeedBoost);
            Level_Controller.player.speedFactor *= speedfactorgiven;
        }
    }
	
    private void ReleaseResistance () {
        if (resistanceSet) {
            Level_Controller.player.physicalHitResistance -= resistanceBoostGiven;
            Level_Controller.player.plasmaHitResistance -= resistanceBoostGiven;
            Level_Controller.player.electricalHitResistance -= resistanceBoostGiven;

            resistanceSet = false;
        }
    }

    private void SetResistance () {
        if (!resistanceSet) {
            // With resistance 2 and three enemies each resistance rises by 6, which is stored so
            // release removes the same amount even if the count or upgrade level changes later.
            Level_Controller.player.physicalHitResistance += (int) resistance * validEnemies;
            Level_Controller.player.plasmaHitResistance += (int) resistance * validEnemies;
            Level_Controller.player.electricalHitResistance += (int) resistance * validEnemies;
            resistanceBoostGiven = (int) resistance * validEnemies;

            resistanceSet = true;
        }
    }

    private void ReleaseStrength () {
        if (damageSet) {
            Level_Controller.player.damageBoost -= damageBoostGiven;
            damageSet = false;
        }
    }

    private void SetStrength () {
        if (!damageSet) {
            damageBoostGiven = (int)dmBoost * validEnemies;
            Level_Controller.player.damageBoost += damageBoostGiven;
            damageSet = true;
        }
    }
}
