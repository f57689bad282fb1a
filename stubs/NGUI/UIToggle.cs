// Stand-in for the NGUI interface kit: an on/off toggle; turning one of a group on turns the others of the group off.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> list = new List<UIToggle>();

    public static UIToggle current;

    public int group;
    public UIWidget activeSprite;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] bool mIsActive;

    /// <summary>
    /// Setting a new value calls the onChange delegates (UIToggle.current is the toggle meanwhile).
    /// </summary>
    public bool value
    {
        get { return mIsActive; }
        set { Set(value); }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    // A click flips the toggle; one that is on in a group stays on.
    void OnClick()
    {
        if (enabled && (group == 0 || !mIsActive)) value = !mIsActive;
    }

    void Set(bool state)
    {
        if (mIsActive == state) return;
        mIsActive = state;
        if (state && group != 0)
        {
            list.RemoveAll(t => t == null);
            foreach (UIToggle other in list.ToArray())
                if (other != this && other.group == group) other.Set(false);
        }
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        UIToggle before = current;
        current = this;
        try { EventDelegate.Execute(onChange); }
        finally { current = before; }
    }
}
