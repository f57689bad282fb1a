// Stand-in for the NGUI interface kit: the base of widgets and panels (anchors, alpha, init on start and enable).
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    bool mStarted;

    public abstract float alpha { get; set; }

    /// <summary>
    /// Alpha as shown: its own alpha times that of the panel above it.
    /// </summary>
    public virtual float finalAlpha
    {
        get
        {
            Transform parent = transform.parent;
            UIPanel above = parent != null ? NGUITools.FindInParents<UIPanel>(parent.gameObject) : null;
            return above != null ? alpha * above.finalAlpha : alpha;
        }
    }

    /// <summary>
    /// Anchors the four sides to the edges of the target (a GameObject or a component's object), with no
    /// offsets; null takes the anchors off.
    /// </summary>
    public void SetAnchor(UnityEngine.Object target)
    {
        GameObject go = target as GameObject;
        Component c = target as Component;
        SetAnchor(go != null ? go : c != null ? c.gameObject : null, 0, 0, 0, 0);
    }

    /// <summary>
    /// Anchors the four sides to the edges of go (relative 0, 0, 1, 1), each moved by its offset.
    /// </summary>
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
        leftAnchor.relative = 0f;
        bottomAnchor.relative = 0f;
        rightAnchor.relative = 1f;
        topAnchor.relative = 1f;
        leftAnchor.absolute = left;
        bottomAnchor.absolute = bottom;
        rightAnchor.absolute = right;
        topAnchor.absolute = top;
    }

    protected virtual void OnEnable()
    {
        if (mStarted) OnInit();
    }

    protected virtual void OnDisable() { }

    protected void Start()
    {
        mStarted = true;
        OnInit();
    }

    protected virtual void OnInit() { }
}
