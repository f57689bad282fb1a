/*
 * Head part that, once collected, attaches an enemy info panel to each enemy entering its trigger
 * sphere. While the player also wears the clockwork arm, spring leg and carronade, it plays a
 * particle effect. The trigger radius comes from distanceToHeal on collection, and the trigger is
 * switched off when the part becomes collectible. Spawned panels are kept in infoPanels until
 * PartIsCollectible or DestroyWidgets destroys them. Each frame the panels read this controller's
 * range, upgrades and isCollectible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClockWorkLens_Controller : HeadPart
{
    public ParticleSystem particlesClockwork;
    public UpgradeFloat distanceToHeal;
    public UpgradeBool showResistances = new UpgradeBool(false, true);
    public UpgradeBool seeEnemiesBehindWalls = new UpgradeBool(false, false, true);
    public ClockworkLens_EnemyInfoPanel enemyInfo;
    public GameObject trigger;

    public float timeToFade = 1f;

    private HashSet<GameObject> infoPanels = new HashSet<GameObject>();

    protected override IUpgradableValue[] UpgradeValues
    {
        get
        {
            // The lens's own three values take indices 0 to 2, and the base values follow from
            // index 3.
            var orig = base.UpgradeValues;
            var result = new IUpgradableValue[orig.Length + 3];
            result[0] = distanceToHeal;
            result[1] = showResistances;
            result[2] = seeEnemiesBehindWalls;
            orig.CopyTo(result, 3);
            return result;
        }
    }

    /// <summary>
    /// Orders floats from largest to smallest. With the default precision 3 the scale is 30, so
    /// Compare(1.0, 1.5) gives (int)(0.5*30) = 15, and differences under 1/30 truncate to 0 and
    /// count as equal.
    /// </summary>
    private class InverseFloatComparer : IComparer<float>
    {
        private readonly float precission;

        public InverseFloatComparer(uint precission = 3)
        {
            this.precission = 10*precission;
        }

        public int Compare(float x, float y)
        {
            return (int) ((y - x)*precission);
        }
    }

    public override void PartIsCollectible()
    {
        base.PartIsCollectible();

        foreach (GameObject panel in infoPanels)
        {
            Destroy(panel);
        }
        infoPanels.Clear();

        // Disabling the trigger stops Entered from creating panels while the part lies
        // uncollected.
        trigger.GetComponent<Collider>().enabled = false;
    }

    public override void PartIsCollected()
    {
        base.PartIsCollected();

        // The sphere radius matches the range within which the panels fade in.
        trigger.GetComponent<SphereCollider>().radius = distanceToHeal;
        trigger.GetComponent<Collider>().enabled = true;
    }

    protected override void DestroyWidgets()
    {
        base.DestroyWidgets();

        foreach (GameObject panel in infoPanels)
        {
            Destroy(panel);
        }
        infoPanels.Clear();
    }

    // Update is called once per frame
    public override void UpdatePart()
    {
        base.UpdatePart();

        // Particles start only when the arm, leg and body slots hold the clockwork set. If the set
        // is complete and the effect is already playing, neither branch changes anything.
        if (!isCollectible)
        {
            Player_CharacterController m_player = transform.parent.GetComponent<Player_CharacterController>();

            // Check if we have everything equiped and that we aren't playing already
            if(m_player.part_arm &&
                m_player.part_leg &&
                m_player.part_body &&
                m_player.part_arm.GetComponent<ClockworkArm_Controller>() &&
                m_player.part_leg.GetComponent<SpringLeg_Controller>() &&
                m_player.part_body.GetComponent<Carronade_Controller>() &&
                !particlesClockwork.isPlaying
                )
            {
                particlesClockwork.Simulate(0.0005f);
                particlesClockwork.Play();
            }
            // Check if we have lost part of the set.
            else if (!m_player.part_arm ||
                !m_player.part_leg ||
                !m_player.part_body ||
                !m_player.part_arm.GetComponent<ClockworkArm_Controller>() ||
                !m_player.part_leg.GetComponent<SpringLeg_Controller>() ||
                !m_player.part_body.GetComponent<Carronade_Controller>()
                )
            {
                particlesClockwork.Stop();
            }
        }
        else
        {
            particlesClockwork.Stop();
        }
    }

    public void Entered(Collider coll)
    {
        var enemy = coll.gameObject.GetComponent<Enemy_CharacterController>();
        var infoPanel = coll.gameObject.GetComponentInChildren<ClockworkLens_EnemyInfoPanel>();
        // Because the panel is parented to the enemy, the child check stops a second panel from
        // being added when the enemy re-enters the trigger.
        if (enemy && !infoPanel)
        {
            var infoPanelPrefab = Instantiate(enemyInfo.gameObject);
            infoPanelPrefab.transform.parent = enemy.transform;
            infoPanelPrefab.transform.localPosition = new Vector3(0, 0, 0);
            infoPanelPrefab.transform.localEulerAngles = new Vector3(0, 0, 0); 
            // controller and enemy are set before SetActive(true) because the panel's OnEnable
            // builds its widgets from enemy.
            infoPanelPrefab.GetComponent<ClockworkLens_EnemyInfoPanel>().controller = this;
            infoPanelPrefab.GetComponent<ClockworkLens_EnemyInfoPanel>().enemy = enemy;

            infoPanelPrefab.SetActive(true);
            infoPanels.Add(infoPanelPrefab);
        }
    }
}
