using System;
using System.IO;
using System.Linq;

using UnityEngine;

using SimpleRx;
using SimpleRx.Subjects;

using Multiplatform;

public class LevelLoader
	: MonoBehaviour
{
	/// <summary>
	/// Static so every loader instance, including the one kept alive across a load, publishes to
	/// the same subscribers.
	/// </summary>
	static Subject<LevelTransition> levelTransitionSubject = new Subject<LevelTransition>();

	public enum Level
	{
		MainMenu = 0,
		DeathMenu,
		Factory,
		Sewer,
		City,
		DemoEnding,
		Tutorial,
		SpaceLift,
		LoadingScreen,
		Bootstrap,
		Credits,
		Wrapper,
		DemoWrapper,
	}

	public class LevelTransition
	{
		public LevelTransition(Level from, Level to)
		{
			From = from;
			To = to;
		}

		public Level From { get; private set; }
		public Level To { get; private set; }
	}

	[Serializable]
	public class SceneSelector
	{
		[SerializeField] Level level;
		/// <summary>
		/// Defaults to empty rather than null so the Trim calls in Scene never hit a null on a
		/// freshly serialized entry.
		/// </summary>
		[SerializeField] string scene = string.Empty;

		public SceneSelector()
		{
			// Intentionally left empty.
		}

		public SceneSelector(Level level, string scene)
		{
			this.level = level;
			this.scene = scene.Trim();
		}

		public Level Level { get { return level; } }

		public string Scene
		{
			get {
				// An empty name only logs a warning; the empty string is still returned and the
				// scene load receives it.
				if(string.IsNullOrEmpty(scene.Trim()))
					Debug.LogWarning("Empty scene name configured for " + level.ToString());
				return scene.Trim();
			}
		}
	}

	class SceneAvailability
	{
		public bool IsLevelAvailable(Level level)
		{
			return true;
		}
	}

	[Serializable]
	class SceneBind
	{
		[SerializeField] Level fromLevel;
		[SerializeField] Level toLevel;

		public Level From { get { return fromLevel; } }
		public Level To { get { return toLevel; } }

		public bool Matches(Level from, Level to)
		{
			return fromLevel == from && toLevel == to;
		}
	}

	[SerializeField] SceneSelector[] levels = null;
	[SerializeField] SceneBind[] loadingTransitions;

	/// <summary>
	/// Used as-is if LoadLevel() is called before SetNextLevel.
	/// </summary>
	Level nextLevel = Level.Factory;
	SceneAvailability sceneAvailabilty = new SceneAvailability();

	public static SimpleRx.IObservable<LevelTransition> OnLevelTransition {
		get { return levelTransitionSubject; }
	}

	/// <summary>
	/// Static because both flags must outlive the loader object that set them across a scene
	/// change.
	/// </summary>
	static bool isLoadingSceneBeingPrepared = false;
	static bool isLoadInProgress = false;

	public static int startingDangerLevel = 0;

	public static Level lastLevelLoaded = Level.MainMenu;

	public static bool IsLoadInProgress { get { return isLoadInProgress; } }

	/// <summary>
	/// Runs in the newly loaded scene. If the loading screen was requested, the flags stay "in
	/// progress"; otherwise the real destination has arrived and both clear.
	/// </summary>
	void OnLevelWasLoaded(int a)
	{
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		if(isLoadingSceneBeingPrepared) {
			// This is the loading scene. Set the flag to later toggle the actual
			// load-in-progress flag, which will make the loader continue asynchronous
			// loading in the Update method.
			isLoadingSceneBeingPrepared = false;
			isLoadInProgress = true;
		}
		else {
			// This is the destination level or main menu, so reset the flags.
			isLoadingSceneBeingPrepared = false;
			isLoadInProgress = false;
		}
	}

	bool MustDisplayLoadingScene
	{
		get {
			// Every playable destination and every unavailable one goes through the loading
			// screen; other pairs only when listed in loadingTransitions.
			if(IsNextLevelPlayable || !IsNextLevelAvailable)
				return true;
			else {
				for(int i = 0; i < loadingTransitions.Length; ++i)
				{
					if(loadingTransitions[i].Matches(lastLevelLoaded, nextLevel))
						return true;
				}
			}
			return false;
		}
	}

	public Level NextLevel { get { return nextLevel; } }

	public bool IsNextLevelAvailable
	{
		get { return sceneAvailabilty.IsLevelAvailable(NextLevel); }
	}

	public bool IsLevelAvailable(Level level)
	{
		return sceneAvailabilty.IsLevelAvailable(level);
	}

	string GetLevelName(Level level)
	{
		for(int i = 0; i < levels.Length; ++i) {
			if(levels[i].Level == level)
				return levels[i].Scene;
		}

		// Throws rather than returning a default, so a level missing from the levels array stops
		// the load instead of opening some other scene.
		throw new System.ArgumentException("No level '" + level + "' found among the available scenes.");
	}

	void Start()
	{
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
		// Matches the loaded scene to a configured level by name without extension; if none match,
		// lastLevelLoaded keeps its previous static value.
		string usedLevelName = System.IO.Path.GetFileNameWithoutExtension(Application.loadedLevelName); 
		foreach(var levelSelector in levels)
		{
			if(levelSelector.Scene == usedLevelName) {
				lastLevelLoaded = levelSelector.Level;
				Debug.Log("Loaded scene "  + levelSelector.Level + " (" + levelSelector.Scene + ")");
				break;
			}
		}
	}

	public void SetNextLevel(Level level)
	{
		// In the demo build the later stages all redirect to DemoEnding, so callers may not get
		// the level they asked for.
		if(Multiplatform.Platform.Current.IsDemo
		   && (level == Level.Sewer || level == Level.City || level == Level.SpaceLift)    
		) {
			nextLevel = Level.DemoEnding;
		}
		else {
			nextLevel = level;
		}
	}

	bool IsNextLevelPlayable
	{
		get { return IsLevelPlayable(nextLevel); }
	}

	public static bool IsCurrentLevelPlayable
	{
		get { return IsLevelPlayable(lastLevelLoaded); }
	}

	public static bool IsLevelPlayable(Level level)
	{
		switch(level) {
		case Level.Factory:
		case Level.Sewer:
		case Level.City:
		case Level.Tutorial:
			case Level.SpaceLift:
			return true;
		default:
			return false;
		}
	}

	bool ResetsPlayer {
		get {
			switch (nextLevel) {
			case Level.MainMenu:
			case Level.Tutorial:
			case Level.Bootstrap:
				return true;
			default:
				return false;
			}
		}
	}

	/// <summary>
	/// Factory 1, City and Sewer share 2, SpaceLift 3; every non-stage level is 0.
	/// </summary>
	public static int GetLevelOrder(Level lv) {
		switch (lv) {
			case Level.Factory:
				return 1;
			case Level.City:
			case Level.Sewer:
				return 2;
			case Level.SpaceLift:
				return 3;
			default:
				return 0;
		}
	}

	/// <summary>
	/// Loads the selected level in a new scene.
	/// </summary>
	public void LoadLevel()
	{
		// The menu/game branch is chosen from lastLevelLoaded before it is overwritten in
		// ResumeLoad.
		if(!IsCurrentLevelPlayable) {
			if(!IsNextLevelPlayable)
				ChangeMenuToMenu();
			else
				ChangeMenuToGame();
		}
		else {
			// Disable all Level instances.
			//HACK: This is a really ugly way of disabling the floors...
			for(int i = 0; i < Level_Controller.roomList.Count; ++i)
				Level_Controller.roomList[i].gameObject.SetActive(false);

			if (lastLevelLoaded == Level.SpaceLift) {
				GameFlow.Level3.SpaceLift spaceLift = GameObject.FindObjectOfType<GameFlow.Level3.SpaceLift>();
				if (spaceLift) {
					spaceLift.DisableElements();
				}
			}

			if(!IsNextLevelPlayable)
				ChangeGameToMenu();
			else
				ChangeGameToGame();
		}

		if (MainAudioController.goingToCombat)
			MainAudioController.EndCombat();

		// Cleared here, before the transition is announced, so subscribers already see no selected
		// character.
		if(ResetsPlayer)
			CharacterLoader.SelectedCharacter = null;

		// Announced before the scene load starts; From is still the current level at this point.
		levelTransitionSubject.OnNext(new LevelTransition(lastLevelLoaded, nextLevel));

		TimeWrapper.ResetTime();

		Platform.Current.Verify();

		// Tested after the transition is announced but before lastLevelLoaded changes, so
		// loadingTransitions match the true origin.
		if(MustDisplayLoadingScene) {
			// Display the loading screen then have our handler load the actual scene after it is loaded.
			isLoadingSceneBeingPrepared = true;
			isLoadInProgress = true;
			// Now most responsibilities are moved on to the loading level object that will survive the transition.
			DontDestroyOnLoad(gameObject);
			// We load async and let the loading level display a loading bar.
			Application.LoadLevelAsync(GetLevelName(Level.LoadingScreen));
		}
		else {
			// Without a loading screen the destination loads straight from this scene.
			ResumeLoad();
		}
	}

	public void LoadLevel(Level level)
	{
		SetNextLevel(level);
		LoadLevel();
	}

	public void ResumeLoad()
	{
		isLoadingSceneBeingPrepared = false;
		isLoadInProgress = true;
		// Set before the load begins so IsCurrentLevelPlayable already reports the destination
		// during loading.
		lastLevelLoaded = nextLevel;
		string levelName = GetLevelName(nextLevel);
		Debug.Log("Loading level '" + nextLevel + "' (scene '" + levelName + "')");
		// We must destroy ourselves to avoid infinite loading loops.
		Destroy(gameObject);
		// We load async and let the loading level display a loading bar.
		Application.LoadLevelAsync(levelName);
	}

	void ChangeMenuToMenu()
	{
		// Do nothing here as we load from main menu to main menu.
	}

	void ChangeMenuToGame()
	{
		// Here we will take the object responsible for handling game logic sucha as player profiles 
		// and parenthood of the player object to make it available in the new level loaded.
		// Do nothing here as all we have here is controls?
	}

	void ChangeGameToGame()
	{
		// Here we will kill unneeded objects.
		if(Level_Controller.player != null) {
			// Un-parent from the player as the loading level will survive the load and we do not want to destroy the player.
			Level_Controller.player.transform.parent = null;
			// Do not destroy the player since there was nothing to load.
			DontDestroyOnLoad(Level_Controller.player.gameObject);
			// Hide the player until we create a viewpoint in the new level.
			Level_Controller.player.gameObject.SetActive(false);
		}

		// Reads the controller before it is torn down by the scene change.
		if (Level_Controller.playerDamaged == false) {
			//Level_Controller is not still destroyed, so be careful because is on a Singleton.
			GameFlow.Unlocks.Unlock_System.SetUnlock("LEVEL_UNSCATHED", 1, true);
		}
	}

	void ChangeGameToMenu()
	{
		// Destroy everything and take only the object responsible for game logic.
		startingDangerLevel = 0;
		if(Level_Controller.player)
			Destroy(Level_Controller.player.gameObject);
		Level_Controller.ClearEquipment();
	}
}
