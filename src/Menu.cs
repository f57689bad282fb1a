using UnityEngine;

/// <summary>
/// One screen of the interface. Show puts it on top of the scene's MenuController and selects its
/// starting button (the first UIButtonKeys marked startsSelected, else the first one), so NGUI's
/// key navigation moves between its buttons; Hide takes it off, deactivates it and gives the keys
/// back to the menu below. Callers activate the object before Show. Without a MenuController in
/// the scene the menu shows and hides on its own.
/// </summary>
public class Menu : MonoBehaviour
{
    /// <summary>
    /// Whether the menu below is hidden (DoOutro) while this one is shown over it.
    /// </summary>
    [SerializeField]
    private bool hidePrevious = true;

    private MenuController menuController;

    private bool shown;

    // The selection the menu had when another one was shown over it.
    private GameObject lastSelected;

    /// <summary>
    /// Shown, and not hidden by a menu shown over it.
    /// </summary>
    public bool Visible { get; private set; }

    /// <summary>
    /// True while this is the menu on top, the one the keys go to.
    /// </summary>
    public bool CurrentMenu
    {
        get { return Controller != null ? Controller.IsCurrent(this) : Visible; }
    }

    /// <summary>
    /// Shown and not hidden since; the MenuController drops a menu hidden while below the top.
    /// </summary>
    internal bool Shown
    {
        get { return shown; }
    }

    private MenuController Controller
    {
        get
        {
            if (menuController == null)
            {
                menuController = FindObjectOfType<MenuController>();
            }
            return menuController;
        }
    }

    private void Awake()
    {
        DoAwake();
    }

    protected virtual void DoAwake()
    {
        menuController = FindObjectOfType<MenuController>();
    }

    public void Show()
    {
        if (Controller != null)
        {
            Controller.ShowMenu(this, hidePrevious);
        }
        else
        {
            Open();
        }
    }

    public void Hide()
    {
        if (Controller != null && Controller.IsCurrent(this))
        {
            Controller.HideMenu();
        }
        else
        {
            Close();
        }
    }

    internal void Open()
    {
        shown = true;
        Visible = true;
        lastSelected = null;
        DoShow();
    }

    internal void Close()
    {
        if (!shown)
        {
            return;
        }

        shown = false;
        Visible = false;
        lastSelected = null;
        if (Holds(UICamera.selectedObject))
        {
            UICamera.selectedObject = null;
        }
        DoHide();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Another menu is shown over this one: the selection is kept for later, and with hide the
    /// menu is hidden too.
    /// </summary>
    internal void Cover(bool hide)
    {
        lastSelected = Holds(UICamera.selectedObject) ? UICamera.selectedObject : null;
        if (hide && Visible)
        {
            Visible = false;
            DoOutro();
        }
    }

    /// <summary>
    /// The menu over this one was hidden: this one is shown again and gets its selection back.
    /// </summary>
    internal void Uncover()
    {
        if (!Visible)
        {
            Visible = true;
            DoIntro();
        }

        if (lastSelected != null && lastSelected.activeInHierarchy)
        {
            UICamera.selectedObject = lastSelected;
        }
        else
        {
            SelectStartButton();
        }
        lastSelected = null;
    }

    protected virtual void DoShow()
    {
        DoIntro();
        SelectStartButton();
    }

    protected virtual void DoHide()
    {
        DoOutro();
    }

    /// <summary>
    /// The menu comes into view (when shown, or when the menu over it goes away).
    /// </summary>
    public virtual void DoIntro()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The menu goes out of view (when hidden, or hidden under a menu shown over it).
    /// </summary>
    public virtual void DoOutro()
    {
        gameObject.SetActive(false);
    }

    private void SelectStartButton()
    {
        UIButtonKeys start = null;
        foreach (UIButtonKeys keys in GetComponentsInChildren<UIButtonKeys>())
        {
            if (keys.startsSelected)
            {
                start = keys;
                break;
            }
            if (start == null)
            {
                start = keys;
            }
        }

        if (start != null)
        {
            UICamera.selectedObject = start.gameObject;
        }
    }

    private bool Holds(GameObject go)
    {
        return go != null && go.transform.IsChildOf(transform);
    }
}
