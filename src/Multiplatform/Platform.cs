/*
 * Holds the platform answers the game asks about: demo status, the default language, purchase
 * routing, save and achievement rights, and pausing while the window is unfocused. Current lazily
 * creates one shared instance. Verification jobs wrap VerifyComposed, which calls its success
 * callback at once.
 */
using System;
using System.Globalization;
using JobWorker;
using LocaleLib;
using Steamworks;
using UnityEngine;

namespace Multiplatform
{
	public class Platform : IPlatform
	{
		/// <summary>
		/// Cached after the first read of IsAcceptSwapped; later language changes do not update it.
		/// </summary>
		private bool? isAcceptSwapped;

		/// <summary>
		/// Starts at float.MinValue, so the first Verify call always passes the 30-second check.
		/// </summary>
		private float lastDemoCheck = -3.40282347E+38f;

		private IDisposable pauseDisposer;

		/// <summary>
		/// Counts nested focus losses: only the first loss pauses, and only the matching last
		/// recovery resumes.
		/// </summary>
		private int unfocusCounter;

		private static IPlatform platform;

		public JobWorker.IJob VerificationJob
		{
			get
			{
				// Each read builds a new job. Because VerifyComposed succeeds synchronously, the
				// job is finished as soon as Begin returns.
				return new CustomVerificationJob(VerifyComposed, VerificationSucceeded, VerificationFailed);
			}
		}

		public void VerificationSucceeded()
		{
		}

		public void VerificationFailed()
		{
		}

		public void VerifyComposed(Action onSuccess, Action onError)
		{
			onSuccess();
		}

		private void OnVerificationSucceeded()
		{
		}

		private void OnVerificationFailed()
		{
		}

		public bool IsDemo
		{
			get
			{
				// The build counts as a demo when it has fewer than 10 levels.
				return Application.levelCount < 10;
			}
		}

		public bool DemoCanSave
		{
			get
			{
				return true;
			}
		}

		public bool DemoHasAchievements
		{
			get
			{
				return false;
			}
		}

		public PurchaseMode PurchaseMode
		{
			get
			{
				return PurchaseMode.Menu;
			}
		}

		public void PurchaseCall()
		{
			throw new NotSupportedException();
		}

		public string BuyWeb
		{
			get
			{
				throw new NotSupportedException();
			}
		}

		public bool IsAcceptSwapped
		{
			get
			{
				if (!isAcceptSwapped.HasValue)
				{
					LanguageName defaultLanguage = DefaultLanguage;
					isAcceptSwapped = defaultLanguage == LanguageName.Japanese || defaultLanguage == LanguageName.Korean;
				}
				return isAcceptSwapped.Value;
			}
		}

		public LanguageName DefaultLanguage
		{
			get
			{
				// Uses the game language chosen in Steam when Steam is initialised, and the
				// operating system culture otherwise.
				if (SteamManager.Initialized)
				{
					return GetSteamLanguage();
				}
				return GetSystemLanguage();
			}
		}

		private LanguageName GetSteamLanguage()
		{
			string currentGameLanguage = SteamApps.GetCurrentGameLanguage();
			Debug.Log("Current Steam language: " + currentGameLanguage);
			// Any unlisted code falls back to English; both "korean" and "koreana" map to Korean.
			switch (currentGameLanguage)
			{
			case "tchinese":
				return LanguageName.TraditionalChinese;
			case "schinese":
				return LanguageName.SimplifiedChinese;
			case "spanish":
				return LanguageName.Spanish;
			case "russian":
				return LanguageName.Russian;
			case "german":
				return LanguageName.German;
			case "italian":
				return LanguageName.Italian;
			case "french":
				return LanguageName.French;
			case "korean":
			case "koreana":
				return LanguageName.Korean;
			case "japanese":
				return LanguageName.Japanese;
			}
			return LanguageName.English;
		}

		private LanguageName GetSystemLanguage()
		{
			string twoLetterISOLanguageName = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
			Debug.Log("Current system language: " + twoLetterISOLanguageName);
			switch (twoLetterISOLanguageName)
			{
			case "es":
				return LanguageName.Spanish;
			case "zh":
				// Chinese is split by the Windows three-letter name: "CHS" gives Simplified, and
				// any other value gives Traditional.
				if (CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName == "CHS")
				{
					return LanguageName.SimplifiedChinese;
				}
				return LanguageName.TraditionalChinese;
			case "ru":
				return LanguageName.Russian;
			case "de":
				return LanguageName.German;
			case "it":
				return LanguageName.Italian;
			case "fr":
				return LanguageName.French;
			case "ko":
				return LanguageName.Korean;
			case "ja":
				return LanguageName.Japanese;
			}
			return LanguageName.English;
		}

		public void ResetTime()
		{
			TimeWrapper.ResetTime();
		}

		public bool IsGameFocused
		{
			get
			{
				return true;
			}
		}

		public void FocusLost()
		{
			// Two losses followed by one recovery leave the game paused, because the counter is
			// still 1.
			if (unfocusCounter == 0)
			{
				pauseDisposer = TimeWrapper.Pause();
				Debug.Log("Game paused");
			}
			unfocusCounter++;
		}

		public void FocusRecovered()
		{
			unfocusCounter--;
			if (unfocusCounter == 0)
			{
				pauseDisposer.Dispose();
				pauseDisposer = null;
				// The pause menu is shown only during gameplay with the player in control, and
				// only when no menu is already displayed.
				if (Game_Controller.isInControl && !Level_Controller.outOfGameplay)
				{
					MenuController menuController = UnityEngine.Object.FindObjectOfType<MenuController>();
					InGameMenu inGameMenu = UnityEngine.Object.FindObjectOfType<InGameMenu>();
					if ((bool)menuController && (bool)inGameMenu && !menuController.MenuDisplayed)
					{
						inGameMenu.ShowPauseMenu();
					}
				}
				Debug.Log("Game resumed");
			}
		}

		public static IPlatform Current
		{
			get
			{
				if (platform == null)
				{
					platform = new Platform();
				}
				return platform;
			}
		}

		public void Verify()
		{
			// Throttles verification to at most once every 30 seconds of real time.
			if (Time.realtimeSinceStartup > lastDemoCheck + 30f)
			{
				lastDemoCheck = Time.realtimeSinceStartup;
				VerifyComposed(OnVerificationSucceeded, OnVerificationFailed);
			}
		}

		public void Purchase()
		{
			// Any mode other than Call or Web throws InvalidOperationException.
			switch (PurchaseMode)
			{
			case PurchaseMode.Call:
				PurchaseCall();
				break;
			case PurchaseMode.Web:
				Application.OpenURL(BuyWeb);
				break;
			default:
				throw new InvalidOperationException("Unable to purchase via mode '" + PurchaseMode + "'");
			}
		}

		public bool CanSave
		{
			get
			{
				bool result;
				// A full build can always save; a demo defers to DemoCanSave.
				if (IsDemo)
				{
					result = DemoCanSave;
				}
				else
				{
					result = true;
				}
				return result;
			}
		}

		public bool CanUnlockAchievements
		{
			get
			{
				bool result;
				if (IsDemo)
				{
					result = DemoHasAchievements;
				}
				else
				{
					result = true;
				}
				return result;
			}
		}

		/// <summary>
		/// Adapts a callback-style check to the job interface. Begin clears finished and runs the
		/// check; either callback sets finished before forwarding, and Step and Finished report it.
		/// </summary>
		private class CustomVerificationJob : JobWorker.IJob
		{
			private Action<Action, Action> verifyAction;

			private Action onSuccess;

			private Action onError;

			private bool finished;

			public CustomVerificationJob(Action<Action, Action> verifyAction, Action onSuccess, Action onError)
			{
				this.verifyAction = verifyAction;
				this.onSuccess = onSuccess;
				this.onError = onError;
			}

			public void Begin()
			{
				finished = false;
				verifyAction(OnSuccess, OnError);
			}

			private void OnSuccess()
			{
				finished = true;
				onSuccess();
			}

			private void OnError()
			{
				finished = true;
				onError();
			}

			public bool Step()
			{
				return finished;
			}

			public bool Finished
			{
				get
				{
					return finished;
				}
			}
		}
	}
}
