// Stand-in for the NGUI interface kit: a widget keeps its colour, alpha, size, depth and pivot and draws nothing.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public enum AspectRatioSource
    {
        Free,
        BasedOnWidth,
        BasedOnHeight,
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;

    UIPanel mPanel;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    /// <summary>
    /// The widget's alpha times its panel's final alpha.
    /// </summary>
    public override float finalAlpha
    {
        get
        {
            UIPanel p = panel;
            return p != null ? alpha * p.finalAlpha : alpha;
        }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    // The pivot as a fraction of the size: x 0 left to 1 right, y 0 bottom to 1 top.
    Vector2 pivotOffset
    {
        get
        {
            int p = (int)mPivot;
            return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
        }
    }

    public int width
    {
        get { return mWidth; }
        set
        {
            mWidth = Math.Max(value, 0);
            if (keepAspectRatio == AspectRatioSource.BasedOnWidth) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
        }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            mHeight = Math.Max(value, 0);
            if (keepAspectRatio == AspectRatioSource.BasedOnHeight) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
        }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>
    /// The panel it belongs to: the first one found above it, unless one was set.
    /// </summary>
    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
            return mPanel;
        }
        set { mPanel = value; }
    }

    /// <summary>
    /// Places the widget so its rectangle (in its parent's space) starts at x, y and has the given size.
    /// </summary>
    public void SetRect(float x, float y, float width, float height)
    {
        Vector2 po = pivotOffset;
        mWidth = Mathf.RoundToInt(width);
        mHeight = Mathf.RoundToInt(height);
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(x + po.x * width, y + po.y * height, pos.z);
    }

    /// <summary>
    /// Moves each anchored side to its place on its target: relative 0 to 1 across the target's widget
    /// rectangle (a target without a widget spans the screen, centred), plus the absolute offset.
    /// </summary>
    public void UpdateAnchors()
    {
        Vector2 po = pivotOffset;
        Vector3 pos = transform.localPosition;
        float left = pos.x - po.x * mWidth, bottom = pos.y - po.y * mHeight;
        float right = left + mWidth, top = bottom + mHeight;
        left = Side(leftAnchor, 0, left);
        right = Side(rightAnchor, 0, right);
        bottom = Side(bottomAnchor, 1, bottom);
        top = Side(topAnchor, 1, top);
        mWidth = Math.Max(Mathf.RoundToInt(right - left), 0);
        mHeight = Math.Max(Mathf.RoundToInt(top - bottom), 0);
        transform.localPosition = new Vector3(left + po.x * mWidth, bottom + po.y * mHeight, pos.z);
    }

    // The side's coordinate (axis 0 for x, 1 for y) in this widget's parent space, or current if not anchored.
    float Side(AnchorPoint anchor, int axis, float current)
    {
        if (anchor.target == null) return current;
        UIWidget w = anchor.target.GetComponent<UIWidget>();
        float size = w != null ? (axis == 0 ? w.width : w.height) : (axis == 0 ? Screen.width : Screen.height);
        float min = w != null ? -(axis == 0 ? w.pivotOffset.x : w.pivotOffset.y) * size : -size * 0.5f;
        Vector3 local = Vector3.zero;
        local[axis] = min + anchor.relative * size + anchor.absolute;
        Vector3 world = anchor.target.TransformPoint(local);
        Vector3 mine = transform.parent != null ? transform.parent.InverseTransformPoint(world) : world;
        return mine[axis];
    }

    void Update()
    {
        if (leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null)
            UpdateAnchors();
    }

    protected override void OnInit()
    {
        if (panel != null) panel.AddWidget(this);
    }

    protected override void OnDisable()
    {
        if (mPanel != null) mPanel.RemoveWidget(this);
        mPanel = null;
        base.OnDisable();
    }
}
