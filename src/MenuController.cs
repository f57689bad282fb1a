using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the menus of a level that are shown, the last shown on top. Only the top one is current
/// and takes the keys; showing a menu covers the one below, hiding the top one brings back the
/// one below with the selection it had. Game time is paused while any menu is shown.
/// </summary>
public class MenuController : MonoBehaviour, IMenuController
{
    private readonly List<Menu> menus = new List<Menu>();

    private IDisposable pause;

    /// <summary>
    /// True while any menu is shown.
    /// </summary>
    public bool MenuDisplayed
    {
        get { return CurrentMenu != null; }
    }

    /// <summary>
    /// The menu on top, or null when none is shown.
    /// </summary>
    public Menu CurrentMenu
    {
        get
        {
            // Menus destroyed, or hidden while below the top, drop out here.
            menus.RemoveAll(m => m == null || !m.Shown);
            return menus.Count > 0 ? menus[menus.Count - 1] : null;
        }
    }

    public bool IsCurrent(Menu menu)
    {
        return menu != null && CurrentMenu == menu;
    }

    /// <summary>
    /// Puts the menu on top; a menu that is already shown below moves up. Showing the current menu
    /// again changes nothing.
    /// </summary>
    public void ShowMenu(Menu menu, bool hidePrevious)
    {
        Menu previous = CurrentMenu;
        if (previous == menu)
        {
            return;
        }

        menus.Remove(menu);
        if (previous != null)
        {
            previous.Cover(hidePrevious);
        }
        menus.Add(menu);
        menu.Open();
        if (pause == null)
        {
            pause = TimeWrapper.Pause();
        }
    }

    /// <summary>
    /// Hides the menu on top, and the one below becomes current again.
    /// </summary>
    public void HideMenu()
    {
        Menu current = CurrentMenu;
        if (current == null)
        {
            return;
        }

        menus.Remove(current);
        current.Close();

        Menu below = CurrentMenu;
        if (below != null)
        {
            below.Uncover();
        }
        else if (pause != null)
        {
            pause.Dispose();
            pause = null;
        }
    }
}
