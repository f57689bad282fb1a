/*
 * Shows timed intro logos, then queues platform, verification and file initialization jobs on a
 * Worker. It fills a progress sprite until the jobs finish and a minimum display time has passed,
 * then loads the demo or full next level. Update drives both phases: it animates textures while
 * playingIntros is true and switches to BootUpdate once BootStart has run. Ratio and
 * ProgressPercentage read worker and startJobs, so they only work after BootStart.
 */
using System;
using GameFlow.Quests;
using Libraries.Steam;
using UnityEngine;

namespace GameFlow.Bootstrap
{
    using Dordarel;
    using JobWorker;
    using Multiplatform;
    using VirtualFiles;

    public class Bootstrap : MonoBehaviour
    {
        /// <summary>
        /// Seconds the progress bar takes at least to fill, however fast the jobs finish.
        /// </summary>
        [SerializeField]
        private float minimumPresentTime = 10f;

        private JobWorker.Worker worker;

        private float startTime;
        /// <summary>
        /// Pending job count right after queuing, used as the baseline for Ratio.
        /// </summary>
        private int startJobs;

        [SerializeField]
        private UISprite progressSprite;
        [SerializeField]
        private Gradient progressGradient;

        [SerializeField]
        private LevelLoader levelLoader;
        [SerializeField]
        private LevelLoader.Level nextLevelDemo;
        [SerializeField]
        private LevelLoader.Level nextLevel;

        [SerializeField]
        private UITexture videoTexture;
        [SerializeField]
        private MovieTexture video;
        [SerializeField]
        private string videoName = string.Empty;
        [SerializeField]
        private AudioSource audio;

        [SerializeField]
        private UITexture badlandTexture;
        [SerializeField]
        private UITexture logoTexture;
        [Tooltip("Needed for PS4")]
        [SerializeField]
        private UITexture unityTexture;
        [SerializeField]
        private UITexture logoBGTexture;
        [SerializeField]
        private UITexture blackBGTexture;
        
        [SerializeField]
        private float videoTime;
        [SerializeField]
        private float logoTime;
        [SerializeField]
        private float extraTime;

        [SerializeField]
        private AnimationCurve videoAlphaCurve;
        [SerializeField]
        private AnimationCurve badlandAlphaCurve;
        [SerializeField]
        private AnimationCurve logoBGAlphaTime;
        [SerializeField]
        private AnimationCurve logoAlphaTime;
        [SerializeField]
        private AnimationCurve blackAlphaTime;

        [SerializeField]
        private LabelTranslator autoSaveTranslator;

        private float introTimer;

        private bool playingIntros = true;
        

        /// <summary>
        /// Editor reset hook, also on the context menu, that recaptures levelLoader.
        /// </summary>
        [ContextMenu("Capture dependencies")]
        private void Reset()
        {
            this.levelLoader = this.FindClosestComponent<LevelLoader>();
        }

        /// <summary>
        /// Runs once, because clearing playingIntros stops Update from calling it again. Jobs are
        /// queued in order: Steam bridge, platform verification, file-provider commands, then
        /// achievement retrieval.
        /// </summary>
        private void BootStart()
        {
            this.playingIntros = false;
            this.worker = this.gameObject.AddComponent<Worker>();

            var queue = new JobsQueue();

            this.BootstrapPlatformPhase1(queue);

            queue.Enqueue(Platform.Current.VerificationJob);

            var fileCommands = FileProvider.Instance.Initialize();
            if (fileCommands.Length > 0)
            {
                foreach (var fileCommand in fileCommands)
                {
                    queue.Enqueue(fileCommand);
                }
            }

            this.BootstrapPlatformPhase2(queue);

            // Only a non-empty queue is handed to the worker.
            if (!queue.Empty)
            {
                this.worker.AddJobsQueue(queue);
            }

            this.startTime = Time.realtimeSinceStartup;
            // Read after the queue is added, so the count includes every queued job.
            this.startJobs = this.worker.PendingJobs;
            Debug.Log("Starting with " + this.startJobs + " initialization jobs");
        }

        public float Ratio
        {
            get
            {
                if (!this.worker.HasJobsPending)
                {
                    return 1f;
                }
                else
                {
                    // Fraction of the initial jobs that are done: 3 of 12 pending gives 1 - 3/12 =
                    // 0.75. With nothing pending, the first branch returns 1 before any division,
                    // which covers a zero startJobs.
                    return 1f - (float)this.worker.PendingJobs / (float)this.startJobs; 
                }
            }
        }

        public int ProgressPercentage
        {
            get
            {
                if (!this.worker.HasJobsPending)
                {
                    return 100;
                }
                else
                {
                    return (int)(this.Ratio * 100f);
                }
            }
        }

        private void Start()
        {
            // Set once at start, before the intros play.
            this.autoSaveTranslator.Text = "{PC_Autosave_Warning}";
        }

        private void Update()
        {
            if (this.playingIntros)
            {
                // The first texture fades over the first logoTime, and the logo and its background
                // over the second, since their input stays negative until then. The black
                // background fades over the whole intro. With logoTime 3 and extraTime 1, the
                // intro ends at 7 seconds.
                this.badlandTexture.alpha = this.badlandAlphaCurve.Evaluate(this.introTimer / this.logoTime);

                this.logoTexture.alpha = this.logoAlphaTime.Evaluate((this.introTimer - this.logoTime) / this.logoTime);
                this.logoBGTexture.alpha = this.logoBGAlphaTime.Evaluate((this.introTimer - this.logoTime) / this.logoTime);

                this.blackBGTexture.alpha = this.blackAlphaTime.Evaluate(this.introTimer / (this.logoTime * 2f + this.extraTime));

                this.introTimer += Time.deltaTime;
                // The texture alphas are left at their last values when BootStart takes over.
                if (this.introTimer >= this.logoTime * 2f + this.extraTime)
                {
                    this.BootStart();
                }
            }
            else
            {
                this.BootUpdate();
            }
        }

        private bool finished = false;
        private int prevProgress = 0;

        private void BootUpdate()
        {
            // Share of minimumPresentTime used so far; above 1 once the minimum has passed.
            float elapsedTime = (Time.realtimeSinceStartup - this.startTime) / this.minimumPresentTime;
            if (!this.worker.HasJobsPending)
            {
                // With jobs done, elapsed time drives the bar until the minimum passes. The bar is
                // then filled once, and the next level loads as soon as the loading-screen level
                // is available. finished makes sure it loads only once.
                if (elapsedTime > 1f && !this.finished)
                {
                    if (this.progressSprite.fillAmount < 1f)
                    {
                        this.progressSprite.fillAmount = 1f;
                        this.progressSprite.color = this.progressGradient.Evaluate(1f);

                        Debug.Log("Loading finished (" + (Time.realtimeSinceStartup - this.startTime) + "s/" + this.minimumPresentTime + ")");
                    }

                    if (this.levelLoader.IsLevelAvailable(LevelLoader.Level.LoadingScreen))
                    {
                        this.finished = true;

                        if (Platform.Current.IsDemo)
                        {
                            this.levelLoader.LoadLevel(this.nextLevelDemo);
                        }
                        else
                        {
                            this.levelLoader.LoadLevel(this.nextLevel);
                        }
                    }
                }
                else
                {
                    this.progressSprite.fillAmount = elapsedTime;
                    this.progressSprite.color = this.progressGradient.Evaluate(elapsedTime);
                }
            }
            else
            {
                // Logs only when the whole percentage changes, not every frame.
                if (this.prevProgress != this.ProgressPercentage)
                {
                    this.prevProgress = this.ProgressPercentage;
                    Debug.Log("Initialization progress: " + this.prevProgress + "%. " + this.worker.PendingJobs + " jobs pending. Times: " + (Time.realtimeSinceStartup - this.startTime) + "s/" + this.minimumPresentTime + "s");
                }

                float worker = this.Ratio;
                // While jobs run, the bar shows the lower of job progress and time progress, so it
                // never moves faster than minimumPresentTime allows; 80% of jobs at 30% of the
                // time shows 0.3.
                float currentProgress = Mathf.Min(worker, elapsedTime);

                this.progressSprite.fillAmount = currentProgress;
                this.progressSprite.color = this.progressGradient.Evaluate(currentProgress);
            }
        }

        private void BootstrapPlatformPhase1(JobsQueue queue)
        {
            // Instantiates the SteamBridge prefab from Resources and queues it as the first job.
            SteamBridge steam = UnityEngine.Object.Instantiate<SteamBridge>(Resources.Load<SteamBridge>("Initialization/PC/SteamBridge"));
            queue.Enqueue(steam);
        }

        private void BootstrapPlatformPhase2(JobsQueue queue)
        {
            // Queued after the file commands, so achievements are retrieved last.
            queue.Enqueue(new RetrieveAchievementsCommand());
        }
    }
}
