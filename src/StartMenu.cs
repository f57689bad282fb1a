/*
 * A start menu that uses the last loaded level to choose between the interactive maximap, an
 * alternative progress map, or neither. Membership in maximapLevels wins over progressLevels. The
 * view that isn't used is destroyed and its field nulled, as is the whole panel when neither
 * applies, so later shows skip them. Showing and intros play the maximap tweens forward; hiding
 * and outros reverse them.
 */
using static LevelLoader;
using UnityEngine;

public class StartMenu : Menu
{
	[SerializeField] private Minimap minimap;

	[SerializeField] private UIWidget maximapPanel;
	[SerializeField] private UITweener[] maximapTweens;
	[SerializeField] private UIWidget maximap;
	[SerializeField] private Level[] maximapLevels;
	
	[SerializeField] private ProgressReport alternativeMap;
	[SerializeField] private Level[] progressLevels;
	
	protected override void DoShow()
	{
		base.DoShow();
		
		// If the level appears in both lists, the maximap is used and the progress view is
		// destroyed.
		var maximapAvailable = IsMaximapAvailable;
		var progressAvailable = IsProgressAvailable;
		if (maximapAvailable || progressAvailable)
		{
			PlayMaximapTweens();
			if (maximapAvailable)
			{
				minimap.EnableInteractiveMap();
				ClearProgress();
			}
			else if (progressAvailable)
			{
				ClearMaximap();
				if (alternativeMap)
				{
					alternativeMap.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			// These objects are destroyed, not hidden, so they cannot come back for this menu
			// instance.
			ClearMaximap();
			ClearProgress();
			ClearPanel();
		}
	}
	
	protected override void DoHide()
	{
		var maximapAvailable = IsMaximapAvailable;
		var progressAvailable = IsProgressAvailable;
		if (maximapAvailable || progressAvailable)
		{
			ReverseMaximapTweens();
			if (maximapAvailable)
			{
				minimap.DisableInteractiveMap();
			}
		}
	}
	
	public override void DoIntro()
	{
		if (IsMaximapAvailable || IsProgressAvailable)
		{
			PlayMaximapTweens();
		}
	}
	public override void DoOutro()
	{
		if (IsMaximapAvailable || IsProgressAvailable)
		{
			ReverseMaximapTweens();
		}
	}
	
	private void PlayMaximapTweens()
	{
		for (var i = 0; i < maximapTweens.Length; i++)
		{
			// The object is activated first so that its tween runs.
			if (!maximapTweens[i].gameObject.activeSelf)
			{
				maximapTweens[i].gameObject.SetActive(true);
			}
			maximapTweens[i].PlayForward();
		}
	}
	private void ReverseMaximapTweens()
	{
		for (var i = 0; i < maximapTweens.Length; i++)
		{
			maximapTweens[i].PlayReverse();
		}
	}
	
	private bool IsMaximapAvailable
	{
		get
		{
			for (var i = 0; i < maximapLevels.Length; i++)
			{
				// Tests whether the last loaded level is one of the configured levels; an empty
				// array gives false.
				if (maximapLevels[i] == LevelLoader.lastLevelLoaded)
				{
					return true;
				}
			}
			
			return false;
		}
	}
	private bool IsProgressAvailable
	{
		get
		{
			for (var i = 0; i < progressLevels.Length; i++)
			{
				if (progressLevels[i] == LevelLoader.lastLevelLoaded)
				{
					return true;
				}
			}
			
			return false;
		}
	}
	
	private void ClearMaximap()
	{
		if (maximap)
		{
			Destroy(maximap.gameObject);
			// Nulling the field makes repeated calls do nothing.
			maximap = null;
		}
	}
	private void ClearProgress()
	{
		if (alternativeMap)
		{
			Destroy(alternativeMap.gameObject);
			alternativeMap = null;
		}
	}
	private void ClearPanel()
	{
		if (maximapPanel)
		{
			Destroy(maximapPanel.gameObject);
			maximapPanel = null;
		}
	}
}
