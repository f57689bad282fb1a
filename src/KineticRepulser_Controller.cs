/*
 * Charges a repulse timer while the part is equipped and drives a RepulseSphere_Controller from
 * it. The sphere grows with the charge and becomes active, with its trigger collider enabled, once
 * the charge passes 90 percent of timeToRepulse. UpdatePart feeds per-frame energy from the
 * speedToEnergy curve into UpdateEnergy and resizes the sphere. The sphere calls SubtractHitEnergy
 * on each enemy contact to cut the charge. PartIsCollectible and PartIsCollected stash and restore
 * the charge when the part is detached and collected again.
 */
using UnityEngine;

public class KineticRepulser_Controller : CollectiblePart {

	
    [UnityEngine.SerializeField]
    private UpgradeStrength repulseStrength = new UpgradeStrength(CombatSystem.Hit_Strength.HARD);

    public RepulseSphere_Controller repulseSphere;

    public CombatSystem.Hit_Strength RepulseStrength { get { return (CombatSystem.Hit_Strength)repulseStrength; } }


    public UpgradeFloat sphereSize;
    public UpgradeFloat timeToRepulse;
    public UpgradeInt damageOnRepulse;


    [UnityEngine.SerializeField]
    private AnimationCurve speedToEnergy = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
    Vector3 prevPlayerPos = Vector3.zero;

    private float repulseTimer = 0.0f;
    /// <summary>
    /// Charge stashed while the part is detached and restored in PartIsCollected.
    /// </summary>
    float prevTimer;

    [UnityEngine.SerializeField]
    [UnityEngine.Range(0.0f, 1.0f)]
    float energyLeftOnContact = 0.5f;

    bool active = false;

    private void Start()
    {
        // Starts with the sphere at its smallest scale and switched off.
        repulseSphere.SetSphereSize(0.0f, (float)sphereSize);
        repulseSphere.DeActivateSphere();
    }

    public override void PartIsCollectible()
    {
        prevTimer = repulseTimer;
        repulseTimer = 0.0f;
        if (active)
        {
            repulseSphere.SetSphereSize(0.0f, (float)sphereSize);
            active = false;
            repulseSphere.DeActivateSphere();
        }
    }

    public override void PartIsCollected() {

		prevPlayerPos = Level_Controller.player.transform.position;
        // Restores the stashed charge; the sphere stays off until the next UpdateEnergy crosses
        // the threshold again.
        repulseTimer = prevTimer;
        active = false;
        repulseSphere.DeActivateSphere();
	}

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[] { sphereSize, timeToRepulse, damageOnRepulse, repulseStrength };
        }
    }

    public override void UpdatePart()
    {
        base.UpdatePart();

        if (!isCollectible)
        {

            Player_CharacterController player = Level_Controller.player;
            
            CharacterState.StateType currentState = player.currentState.stateType;

            // Only movement states measure speed; every other state evaluates the curve at speed
            // 0.
            if (currentState == CharacterState.StateType.RUN ||
                currentState == CharacterState.StateType.WALK ||
                currentState == CharacterState.StateType.RUNNING_JUMP)
            {

                Vector3 playerDispacement = player.transform.position - prevPlayerPos;
                playerDispacement.y = 0.0f;

                float speed = playerDispacement.magnitude;
                float speedModulus = 0.0f;
                // Guards the division so a paused frame counts as zero speed.
                if (Time.deltaTime > 0.0f)
                {
                    speedModulus = speed / Time.deltaTime;
                }


                UpdateEnergy(speedToEnergy.Evaluate(speedModulus));

            }
            else
            {
                UpdateEnergy(speedToEnergy.Evaluate(0.0f));
            }

            // Updated in every state, so the next movement frame measures only one frame's
            // displacement.
            prevPlayerPos = Level_Controller.player.transform.position;

            repulseSphere.SetSphereSize(repulseTimer / (float)timeToRepulse, (float)sphereSize);
        }
        else if (active)
        {
            repulseSphere.SetSphereSize(0.0f, (float)sphereSize);
            repulseTimer = 0.0f;
            active = false;
            repulseSphere.DeActivateSphere();
        }
    }

    void UpdateEnergy(float energy)
    {
        // Negative energy drains the timer and positive energy charges it, both scaled by frame
        // time.
        repulseTimer += Time.deltaTime * energy;
        if (energy > 0.0f)
        {
            // Charging caps the timer at timeToRepulse, and draining floors it at 0.
            if (repulseTimer > timeToRepulse.Value)
            {
                repulseTimer = timeToRepulse.Value;
            }
            // The threshold is 90 percent: with timeToRepulse 2, the sphere switches on once the
            // timer exceeds 1.8 and off again if it falls below.
            if (!active && repulseTimer > (float)timeToRepulse*0.9f)
            {
                active = true;
                repulseSphere.ActivateSphere();
            }
            else if (active && repulseTimer < (float)timeToRepulse * 0.9f)
            {
                active = false;
                repulseSphere.DeActivateSphere();
            }
        }
        else
        {
            if (repulseTimer < 0.0f)
            {
                repulseTimer = 0.0f;
            }
            if (active && repulseTimer < (float)timeToRepulse * 0.9f)
            {
                active = false;

                repulseSphere.DeActivateSphere();
            }
        }
    }

    public void SubtractHitEnergy()
    {
        // With the default 0.5, a full charge of 2.0 drops to 1.0, below the 1.8 threshold, so the
        // next UpdateEnergy turns the sphere off. Two contacts in one frame leave a quarter of the
        // charge.
        repulseTimer *= energyLeftOnContact;
    }
}
