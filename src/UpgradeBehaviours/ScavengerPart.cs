/*
 * Collectible-part version of the scavenger behaviour. Each kill adds killsToGive to a static
 * counter, and every 16 points spawns a health pickup at the dead enemy. While the part is
 * equipped, the player's three hit resistances are lowered by resistancesToTake and restored on
 * release. DrawGUI renders the counter as a horizontal fill bar that animates to empty after each
 * pickup.
 */
using UnityEngine;
using Camera_GUI.GUI.HUD;

namespace UpgradeBehaviours
{
    public class ScavengerPart : CollectiblePart
    {
        public UpgradeInt killsToGive;

		public UpgradeInt resistancesToTake;
        
		/// <summary>
		/// Static, so progress is shared by all ScavengerPart instances; ScavengerHead keeps its
		/// own separate counter.
		/// </summary>
		static int count;

        public GameObject healthpickup;

        private int resistancesTakenAway;

        public Texture2D HeadHUDTexture;
    
        float wantedAmm;

        private bool released = true;
        float spriteFillRate = 0.2f;
        
        static int killsNeeededForHeart = 16;

		protected override IUpgradableValue[] UpgradeValues
		{
			get
			{
                // Only the two own values; unlike ScavengerHead, no base values are added.
                return new IUpgradableValue[]{ killsToGive, resistancesToTake };
			}
		}

        public override void EnemyHurt(Enemy_CharacterController enemy, int damage, bool dead = false)
        {
            if (dead)
            {
                // Example: killsToGive 5 takes the count from 14 to 19, spawns one pickup and
                // leaves 3. Only one pickup is spawned per kill, however large the remainder.
                count += (int)killsToGive;
                if (count >= killsNeeededForHeart)
                {
                    count -= killsNeeededForHeart;
                    GameObject treat = GameObject.Instantiate(healthpickup, enemy.transform.position, enemy.transform.rotation) as GameObject;
                }
            }
        }

        public override void PartIsCollectible()
        {
            // Neither this override nor PartIsCollected calls the base method.
            ReleaseUpgrades();
        }

        public override void PartIsCollected()
        {
            SetUpgrades();
        }

        private void SetUpgrades()
        {
            // Applying again first removes the current penalty, so repeated collection never
            // stacks the reduction.
            if(!released)
            {
                ReleaseUpgrades();
            }
            if (released)
            {
                released = false;
                // Stores the amount removed, so the release step gives back exactly this amount
                // even if resistancesToTake changes meanwhile.
                resistancesTakenAway = (int)resistancesToTake;
                Level_Controller.player.physicalHitResistance -= resistancesTakenAway;
                Level_Controller.player.electricalHitResistance -= resistancesTakenAway;
                Level_Controller.player.plasmaHitResistance -= resistancesTakenAway;
            }
        }

        private void ReleaseUpgrades()
        {
            // Guarded by released, so a second release restores nothing.
            if (!released)
            {
                released = true;
                Level_Controller.player.physicalHitResistance += resistancesTakenAway;
                Level_Controller.player.electricalHitResistance += resistancesTakenAway;
                Level_Controller.player.plasmaHitResistance += resistancesTakenAway;
            }
        }

        public override void DrawGUI(Rect rect, float time)
        {
            if (!isCollectible)
            {
                // Moves the top-left rect into screen-centred coordinates, placed by its lower
                // edge; widgets[0] must be a UISprite for the cast below.
                widgets[0].SetRect(-Screen.width / 2 + rect.x, -Screen.height / 2 + rect.y + rect.height, rect.width, rect.height);
                widgets[0].width = (int)rect.width;
                widgets[0].height = (int)rect.height;

                Color temp = Color.white;
                temp.a = time;
                widgets[0].color = temp;
                
                var uiTanks = (UISprite)widgets[0];
                uiTanks.atlas = GUI_NGUI_Manager._instance.atlas;
                uiTanks.spriteName = HeadHUDTexture.name;

                uiTanks.type = UISprite.Type.Filled;
                uiTanks.fillDirection = UISprite.FillDirection.Horizontal;
                
                // Progress maps to a 0.75–1 fill: count 0 gives 0.75, count 12 gives 1 - 0.25 ×
                // 0.25 = 0.9375.
                wantedAmm = 1 - (0.25f * (1-((float)count / (float)killsNeeededForHeart)));
                // The target drops below the fill only after the counter wraps: the bar animates
                // up toward full, snaps to 0 past 0.95 and then refills toward the new value.
                if (wantedAmm < uiTanks.fillAmount && uiTanks.fillAmount < 0.95f)
                {
                    wantedAmm = 1;
                }
                else if (wantedAmm < uiTanks.fillAmount)
                {
                    uiTanks.fillAmount = 0;
                }
                // Lerp factor is spriteFillRate times the time argument, the same value used above
                // as alpha.
                uiTanks.fillAmount = Mathf.Lerp(uiTanks.fillAmount, wantedAmm, spriteFillRate * time);

                DrawLevelIndicator(rect, 0, rect.height / 3);
            }
        }
    }
}
