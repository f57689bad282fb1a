/*
 * Shows the player's XP on the HUD as a row of bucket widgets and a row of scrap widgets, built
 * from prefabs inside two grids. InitializeElement runs only when the last loaded level is in
 * levelsVisible. It sizes both rows from the player's XP data and lights the stored counts at
 * once. Each UpdateElement copies the XP totals into Buckets, Scraps and their maximums. It then
 * moves the shown counts toward those totals one scrap per scrapUpdatePeriod, with tweens and
 * sounds. A full row of scraps turns into a bucket, and a loss with no scraps shown takes a bucket
 * back into scraps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Camera_GUI.GUI.HUD
{
    internal class HUDXPIndicator : HUDElement
    {
        public GameObject bucketPrefab;
        public GameObject scrapPrefab;
        public UIFilledGrid bucketContainer;
        public UIFilledGrid scrapContainer;
        /// <summary>
        /// Levels on which this indicator works. On any other level it stays idle.
        /// </summary>
        [SerializeField]
        LevelLoader.Level[] levelsVisible;

        readonly List<UIWidget> bucketsList = new List<UIWidget>();
        readonly List<UIWidget> scrapsList = new List<UIWidget>();
        /// <summary>
        /// Null until InitializeElement finds the last loaded level in levelsVisible, then true.
        /// While it is not true, both InitializeElement and UpdateElement return at once.
        /// </summary>
        bool? working;

        /// <summary>
        /// Buckets currently drawn as full. This lags behind Buckets while the animation catches
        /// up.
        /// </summary>
        int enabledBuckets;

        int buckets;
        int maxBuckets = 7;

        /// <summary>
        /// Scraps currently shown in the row. It counts up to PartsPerBucket and then resets to 0.
        /// </summary>
        int enabledScraps;

        int scraps;
        int maxScraps = 10;

        public float scrapUpdatePeriod = 0.3f;
        /// <summary>
        /// Time carried over between animation steps; see IsItTimeToUpdate.
        /// </summary>
        float timeSinceLastScrapUpdate;

        int baseDepth;
        Player_CharacterController player;

        /// <summary>
        /// Set while a scrap tween plays forward or backward. The next due step finishes that tween
        /// before any new pending scrap is looked at.
        /// </summary>
        bool enablingScrap;
        bool disablingScrap;

        public int Buckets
        {
            get { return buckets; }
            private set { buckets = value; }
        }

        public int MaxBuckets
        {
            get { return maxBuckets; }
            // Clamps the shown and stored counts to the new maximum. It then grows the row with
            // disabled bucket widgets, or destroys widgets from the end, until the list length
            // equals the maximum. Afterwards it renumbers depths and asks the grid to re-lay out.
            set
            {
                maxBuckets = value;
                if (enabledBuckets > maxBuckets)
                    enabledBuckets = maxBuckets;
                if (Buckets > maxBuckets)
                    Buckets = maxBuckets;

                if (maxBuckets > bucketsList.Count)
                {

                    while (maxBuckets > bucketsList.Count)
                    {
                        GameObject go = NGUITools.AddChild(bucketContainer.gameObject, this.bucketPrefab);
                        go.name = string.Format("Bucket{0:00}", bucketsList.Count);

                        UIWidget sprite = go.GetComponent<UIWidget>();
                        bucketsList.Add(sprite);

                        sprite.SetAnchor(bucketContainer.transform);
                        DisableBucket(sprite);
                    }

                    SetDepth(bucketsList);

                    bucketContainer.repositionNow = true;

                }
                else if (maxBuckets < bucketsList.Count)
                {
                    while (maxBuckets < bucketsList.Count)
                    {
                        UIWidget sprite = bucketsList[bucketsList.Count - 1];
                        bucketsList.RemoveAt(bucketsList.Count - 1);
                        GameObject.Destroy(sprite.gameObject);
                    }

                    SetDepth(bucketsList);
                    bucketContainer.repositionNow = true;

                }
            }
        }

        public int Scraps
        {
            get { return scraps; }
            private set { scraps = value; }
        }

        public int MaxScraps
        {
            get { return maxScraps; }
            // Works like MaxBuckets: it clamps the counts, then adds hidden scrap widgets or
            // destroys the last ones so that scrapsList holds exactly maxScraps entries.
            set
            {
                maxScraps = value;
                if (enabledScraps > maxScraps)
                    enabledScraps = maxScraps;
                if (Scraps >= maxScraps)
                    Scraps = maxScraps;

                if (maxScraps > scrapsList.Count)
                {
                    while (maxScraps > scrapsList.Count)
                    {
                        GameObject go = NGUITools.AddChild(scrapContainer.gameObject, this.scrapPrefab);
                        go.name = string.Format("Scrap{0:00}", scrapsList.Count);

                        UIWidget sprite = go.GetComponent<UIWidget>();
                        scrapsList.Add(sprite);

                        sprite.SetAnchor(scrapContainer.transform);
                        DisableScrap(sprite);
                    }

                    SetDepth(scrapsList);

                    scrapContainer.repositionNow = true;
                }
                else if (maxScraps < scrapsList.Count)
                {
                    while (maxScraps < scrapsList.Count)
                    {
                        UIWidget sprite = scrapsList[scrapsList.Count - 1];
                        scrapsList.RemoveAt(scrapsList.Count - 1);
                        GameObject.Destroy(sprite.gameObject);
                    }

                    SetDepth(scrapsList);
                    scrapContainer.repositionNow = true;
                }
            }
        }

        /// <summary>
        /// Increments or decrements the player's number of full buckets.
        /// </summary>
        /// <param name="amount">Amount of buckets.</param>
        public void ModifyBuckets(int amount)
        {
            // A zero amount only logs a warning and still runs the rest. A total above MaxBuckets
            // raises the maximum, which adds widgets.
            if (amount == 0)
            {
                Debug.LogWarning("Adding 0 buckets...");
            }

            Buckets += amount;
            if (Buckets > MaxBuckets)
                MaxBuckets = Buckets;
        }

        /// <summary>
        /// Increments the player's number of scraps.
        /// </summary>
        /// <param name="amount">Amount of scraps.</param>
        public void AddScraps(int amount)
        {
            // Negative amounts throw, and zero logs a warning and returns. Scraps is not clamped
            // here.
            if (amount < 0)
            {
                throw new ArgumentOutOfRangeException("amount", "Scrap increments must be always positive.");
            }
            if (amount == 0)
            {
                Debug.LogWarning("Adding 0 scraps...");
                return;
            }
            Scraps += amount;
        }

        public override void InitializeElement()
        {
            // This is the only place working becomes true. A level not in the list leaves it null.
            foreach (LevelLoader.Level item in levelsVisible)
            {
                if (item == LevelLoader.lastLevelLoaded)
                {
                    working = true;
                    break;
                }
            }

            if (working == null || working == false)
                return;

            base.InitializeElement();

            scrapsList.Clear();
            bucketsList.Clear();

            // The first widget's depth is the base for SetDepth, so widgets must hold at least one
            // entry.
            baseDepth = widgets[0].depth;

            player = Level_Controller.player;

            // The maximums are set first because their setters create the widgets that the
            // enabling loops below index into.
            MaxBuckets = player.playerXP.MaxBuckets;
            MaxScraps = player.playerXP.PartsPerBucket;

            Buckets = player.playerXP.Buckets;
            Scraps = player.playerXP.Parts;

            // Stored counts are lit at once, with no timed steps, so the HUD starts in step with
            // the player data.
            for (int i = 0; i < Buckets; i++)
            {
                enabledBuckets++;
                EnableBucket(bucketsList[enabledBuckets - 1]);
            }

            for (int i = 0; i < Scraps; i++)
            {
                enabledScraps++;
                EnableScrap(scrapsList[enabledScraps - 1]);
            }
        }

        public override void UpdateElement(float deltaSeconds, float globalHUDAlpha)
        {
            if (working == null || working == false)
                return;

            widgets[0].alpha = globalHUDAlpha;

            // Values are only copied here. The enabled counts change later, through the timed
            // steps below.
            if (MaxBuckets != player.playerXP.MaxBuckets)
                MaxBuckets = player.playerXP.MaxBuckets;
            if (MaxScraps != player.playerXP.PartsPerBucket)
                MaxScraps = player.playerXP.PartsPerBucket;

            if (Buckets != player.playerXP.Buckets)
                Buckets = player.playerXP.Buckets;
            if (Scraps != player.playerXP.Parts)
                Scraps = player.playerXP.Parts;

            // At most one step runs per call: either finish the running tween or start a new one.
            if (enablingScrap)
            {
                CheckEnablingScrap(deltaSeconds);
            }
            else if (disablingScrap)
            {
                CheckDisablingScrap(deltaSeconds);
            }
            else
            {
                CheckPendingScraps(deltaSeconds);
            }
        }

        void CheckEnablingScrap(float deltaTime)
        {
            // Once the period elapses, this counts the scrap that was tweening in. Reaching
            // PartsPerBucket clears the row and, if fewer than MaxBuckets are lit, lights the next
            // bucket with a sound. For example, with PartsPerBucket 10, the tenth scrap resets
            // enabledScraps to 0.
            if (!IsItTimeToUpdate(deltaTime))
                return;

            enablingScrap = false;
            enabledScraps++;

            if (enabledScraps == player.playerXP.PartsPerBucket)
            {
                enabledScraps = 0;
                foreach (UIWidget scrap in scrapsList)
                {
                    DisableScrap(scrap);
                }

                if (enabledBuckets < MaxBuckets)
                {
                    enabledBuckets++;
                    EnableBucket(bucketsList[enabledBuckets - 1]);
                    MainAudioController.PlaySound(Audio.SoundType.XPBucketIncrease);
                }
            }
        }

        void CheckDisablingScrap(float deltaTime)
        {
            // Counts off the scrap that was tweening out once the period elapses.
            if (!IsItTimeToUpdate(deltaTime))
                return;

            disablingScrap = false;
            enabledScraps--;
        }

        void CheckPendingScraps(float deltaTime)
        {
            if (!IsItTimeToUpdate(deltaTime))
                return;

            // The gap between stored and shown progress, with each unshown bucket worth
            // PartsPerBucket. For example, Buckets 2, enabledBuckets 1, Scraps 3, enabledScraps 5
            // and PartsPerBucket 10 give -2 + 10 = 8, so a scrap is added.
            int pendingScraps = Scraps - enabledScraps;
            pendingScraps += (Buckets - enabledBuckets) * player.playerXP.PartsPerBucket;

            // When every bucket is stored, shown and at the maximum, a negative gap is raised by
            // MaxScraps before its sign is checked.
            if (pendingScraps < 0 && Buckets == enabledBuckets && Buckets == MaxBuckets)
            {
                pendingScraps += MaxScraps;
            }

            // A positive gap tweens in the scrap at index enabledScraps. The count rises later, in
            // CheckEnablingScrap.
            if (pendingScraps > 0)
            {
                enablingScrap = true;
                EnableScrap(scrapsList[enabledScraps]);
                MainAudioController.PlaySound(Audio.SoundType.XPPartIncrease);
            }
            else if (pendingScraps < 0)
            {
                // A negative gap tweens out the last shown scrap. The count drops later, in
                // CheckDisablingScrap.
                if (enabledScraps > 0)
                {
                    disablingScrap = true;
                    DisableScrap(scrapsList[enabledScraps - 1]);
                }
                else
                {
                    // With no scraps shown, one bucket is turned back into PartsPerBucket - 1
                    // scraps, lit at once, and the last lit bucket is switched off.
                    enabledScraps = player.playerXP.PartsPerBucket - 1;
                    for (int i = 0; i < enabledScraps; i++)
                    {
                        EnableScrap(scrapsList[i]);
                    }

                    enabledBuckets -= 1;
                    DisableBucket(bucketsList[enabledBuckets]);
                }
            }
        }

        bool IsItTimeToUpdate(float deltaTime)
        {
            // Subtracting the period instead of zeroing keeps the overshoot. For example, with
            // period 0.3 and 0.35 accumulated, it returns true and keeps 0.05. Every Check method
            // calls this, so the one timer paces all steps.
            timeSinceLastScrapUpdate += deltaTime;
            if (timeSinceLastScrapUpdate < scrapUpdatePeriod)
                return false;
            
            timeSinceLastScrapUpdate -= scrapUpdatePeriod;
            return true;
        }

        /// <summary>
        /// Buckets are hidden by disabling the widget; no tween runs.
        /// </summary>
        void DisableBucket(UIWidget bucket)
        {
            bucket.enabled = false;
        }

        void EnableBucket(UIWidget bucket)
        {
            // Only tweens with style Once are restarted; tweens of other styles are left alone.
            bucket.enabled = true;

            foreach (var tween in bucket.GetComponents<UITweener>())
            {
                if (tween.style == UITweener.Style.Once)
                {
                    tween.enabled = true;
                    tween.ResetToBeginning();
                    tween.PlayForward();
                }
            }
        }

        /// <summary>
        /// Scrap widgets stay enabled. They are shown and hidden only through their Once tweens.
        /// </summary>
        void DisableScrap(UIWidget scrap)
        {
            foreach (var tween in scrap.GetComponents<UITweener>())
            {
                if (tween.style == UITweener.Style.Once)
                {
                    tween.enabled = true;
                    tween.Sample( 1, false ); // Reset final position
                    tween.PlayReverse();
                }
            }
        }

        void EnableScrap(UIWidget scrap)
        {
            foreach (var tween in scrap.GetComponents<UITweener>())
            {
                if (tween.style == UITweener.Style.Once)
                {
                    tween.enabled = true;
                    tween.Sample( 0, false ); // Reset initial position
                    tween.PlayForward();
                }
            }
        }

        /// <summary>
        /// Gives earlier list entries a higher depth. With three widgets, index 0 gets baseDepth +
        /// 3 and index 2 gets baseDepth + 1.
        /// </summary>
        void SetDepth(IList<UIWidget> widgets)
        {
            var count = widgets.Count;
            for (var i = count - 1; i >= 0; i--)
            {
                var widget = widgets[i];
                widget.depth = baseDepth + count - i;
            }
        }
    }
}
