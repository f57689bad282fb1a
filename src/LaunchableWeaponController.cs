/*
 * Collectible weapon that keeps a template launchable and clones it for each throw. Start records
 * the template's local pose and parent, then moves the template under the weapon. While equipped,
 * a timer scaled by the player's speed runs. A new clone appears once none is ready, fewer than
 * maxNumberLaunched are in flight, and launchdelay has passed. SetLaunched hands the ready clone
 * to its LaunchableAttack, and LaunchedDestroyed frees its slot.
 */
using UnityEngine;

public class LaunchableWeaponController : AdvancedCollectibleWeapon
{
    public GameObject launchable;
    private Vector3 originalPos, originalRot;
    private Transform originalParent;
    public float launchtimer = 0;
    public float launchdelay = 0.5f;
    protected int numberLaunched = 0;
    public bool canLaunch = false;
    public float launchAmount = 1;
    public UpgradeInt maxNumberLaunched = new UpgradeInt(1);
    private GameObject currentLaunchable = null;

    public override void PartIsCollectible()
    {
        base.PartIsCollectible();
        launchable.SetActive(true);
    }

    public override void PartIsCollected()
    {
        base.PartIsCollected();
        launchable.SetActive(false);
    }

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            return new IUpgradableValue[] { damageBoost, speedFactor, damageType,
                specialActivated1, specialActivated2, specialActivated3, maxNumberLaunched};
        }
    }

    private void Start()
    {
        originalPos = launchable.transform.localPosition;
        originalRot = launchable.transform.localEulerAngles;
        originalParent = launchable.transform.parent;
        launchable.transform.parent = transform;
    }

    public void SetLaunchable()
    {
        // The clone goes back into the template's original parent and local pose, so each ready
        // projectile shows up where the template first sat.
        currentLaunchable = (GameObject)Instantiate(launchable, launchable.transform.position, launchable.transform.rotation);
        currentLaunchable.transform.parent = originalParent;
        currentLaunchable.transform.localPosition = originalPos;
        currentLaunchable.transform.localEulerAngles = originalRot;

        canLaunch = true;
        currentLaunchable.SetActive(true);
        foreach(Renderer rend in currentLaunchable.GetComponentsInChildren<Renderer>())
        {
            rend.enabled = true;
        }
    }

    public void SetLaunched(int launchType, Enemy_CharacterController target)
    {
        canLaunch = false;

        currentLaunchable.transform.parent = null;

        // The count rises here and falls only when the projectile reports its destruction. For
        // example, with a maximum of 1, no new clone appears until the thrown one is gone.
        numberLaunched++;
        launchtimer = 0;

        // launcher is assigned before DoLaunch so the projectile can report back even if it is
        // destroyed during launch.
        currentLaunchable.GetComponent<LaunchableAttack>().launcher = this;
        currentLaunchable.GetComponent<LaunchableAttack>().DoLaunch(launchType, this, target, launchAmount);
        currentLaunchable = null;
    }


    public void LaunchedDestroyed()
    {
        numberLaunched--;
    }

    public override void UpdatePart()
    {
        base.UpdatePart();
        if (!isCollectible && Level_Controller.player.current_Weapon == this)
        {
            launchtimer += Time.deltaTime * Level_Controller.player.speedFactor;

            if (!canLaunch && numberLaunched < maxNumberLaunched && launchtimer >= launchdelay)
            {
                SetLaunchable();
            }
        }
        else if (!isCollectible && launchable)
        {
            launchtimer += Time.deltaTime * Level_Controller.player.speedFactor;

            foreach(Renderer rend in launchable.GetComponentsInChildren<Renderer>())
            {
                rend.enabled = true;
            }
        }
    }
}
