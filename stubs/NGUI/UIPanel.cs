// Stand-in for the NGUI interface kit: a panel keeps its alpha and the widgets under it and draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    public readonly List<UIWidget> widgets = new List<UIWidget>();

    [SerializeField] float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public void AddWidget(UIWidget w)
    {
        if (w != null && !widgets.Contains(w)) widgets.Add(w);
    }

    public void RemoveWidget(UIWidget w)
    {
        widgets.Remove(w);
    }
}
