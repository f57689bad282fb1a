/*
 * Head part that trades hit resistance for health pickups and shows kill progress on the HUD.
 * While it is equipped, it lowers the player's three hit resistances by resistancesToTake, and it
 * restores the same amount when the part is released. Each kill adds killsToGive to a static
 * counter, and reaching 16 spawns a health pickup at the enemy. DrawGUI turns the counter into a
 * horizontal fill bar, animated back to empty after each pickup.
 */
using System.Collections.Generic;
using UnityEngine;
using Camera_GUI.GUI.HUD;

namespace UpgradeBehaviours
{
    public class ScavengerHead :HeadPart
    {
        public UpgradeInt killsToGive;

		public UpgradeInt resistancesToTake;
        
		/// <summary>
		/// Static, so progress is shared by all ScavengerHead instances and survives swapping the
		/// part; each class has its own copy, separate from ScavengerPart's.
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
				// Own values occupy slots 0 and 1, and the base values are copied in after them
				// from index 2.
				IUpgradableValue[] newList = new IUpgradableValue[base.UpgradeValues.Length + 2];
				newList[0] = killsToGive;
				newList[1] = resistancesToTake;
				base.UpgradeValues.CopyTo (newList, 2);
				return newList;
			}
		}

        public override void EnemyHurt(Enemy_CharacterController enemy, int damage, bool dead=false)
        {
            if (dead)
            {
                // Example: killsToGive 3 takes the count from 15 to 18, spawns one pickup and
                // leaves 2. At most one pickup is spawned per kill, even when the count stays at
                // or above 16 after subtracting.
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
            ReleaseUpgrades();
            base.PartIsCollectible();
        }

        public override void PartIsCollected()
        {
            SetUpgrades();
            base.PartIsCollected();
        }

        private void SetUpgrades()
        {
            // Reapplying first removes the current penalty, so collecting again applies the
            // current upgrade value without stacking.
            if(!released)
            {
                ReleaseUpgrades();
            }
            if (released)
            {
                released = false;
                // Records the amount taken, so the release step restores exactly that amount even
                // if resistancesToTake is upgraded in between.
                resistancesTakenAway = (int)resistancesToTake;
                Level_Controller.player.physicalHitResistance -= resistancesTakenAway;
                Level_Controller.player.electricalHitResistance -= resistancesTakenAway;
                Level_Controller.player.plasmaHitResistance -= resistancesTakenAway;
            }
        }

        private void ReleaseUpgrades()
        {
            // The released flag makes a repeated release a no-op.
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
                // Converts a top-left screen rect into coordinates centred on the screen, placing
                // the widget by its lower edge; widgets[0] must be a UISprite for the cast below.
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
                
                // Maps progress to 0.75–1: count 0 gives 0.75 and count 8 gives 1 - 0.25 × 0.5 =
                // 0.875.
                wantedAmm = 1 - (0.25f * (1-((float)count / (float)killsNeeededForHeart)));
                // A target below the current fill means the counter wrapped after a pickup: the
                // bar first grows toward 1, and once it passes 0.95 it snaps to 0 and refills
                // toward the new target.
                if (wantedAmm < uiTanks.fillAmount && uiTanks.fillAmount < 0.95f)
                {
                    wantedAmm = 1;
                }
                else if (wantedAmm < uiTanks.fillAmount)
                {
                    uiTanks.fillAmount = 0;
                }
                // The step size follows spriteFillRate times the time argument, which is also the
                // widget's alpha.
                uiTanks.fillAmount = Mathf.Lerp(uiTanks.fillAmount, wantedAmm, spriteFillRate * time);

                DrawLevelIndicator(rect, 0, rect.height / 3);
            }
        }
    }
}
