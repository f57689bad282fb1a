/*
 * Modal yes/no dialog. Show takes a Config with the text and two callbacks, stores it and shows
 * the menu. On first use the dialog moves itself under the scene's UIRoot, sets depths down its
 * hierarchy and anchors itself centred at relativeSize of the root. Accept or Reject runs the
 * matching callback, clears the stored config and hides the dialog.
 */
using System;
using UnityEngine;

public class ConfirmationDialog : Menu
{
    public struct Config
    {
        public Config(string text, Action onAccept, Action onReject)
            : this()
        {
            Text = text;
            OnAccept = onAccept;
            OnReject = onReject;
        }

        public string Text { get; private set; }
        public Action OnAccept { get; private set; }
        public Action OnReject { get; private set; }
    }

    [SerializeField]
    LabelTranslator labelTranslator;

    [SerializeField]
    private Vector2 relativeSize = new Vector2(0.3f, 0.2f);
    [SerializeField]
    private int depth = 1;

    Config? configuration;

    bool parented;

    private Config? Configuration
    {
        get { return configuration; }
        // Setting a config also pushes its text to the label, while null only clears the stored
        // value.
        set
        {
            if (value == null)
            {
                configuration = null;
            }
            else
            {
                configuration = value;
                labelTranslator.Text = value.Value.Text;
            }
        }
    }

    public void Show(Config config)
    {
        // Both callbacks are required because Accept and Reject call them without a null check.
        if (config.OnAccept == null)
        {
            throw new ArgumentNullException("onAccept", "An accept callback is required.");
        }
        if (config.OnReject == null)
        {
            throw new ArgumentNullException("onReject", "A reject callback is required.");
        }

        this.Configuration = config;
        // Parenting and anchoring run only once. Later calls just swap the config and show.
        if (!this.parented)
        {
            this.parented = true;

            transform.parent = FindObjectOfType<UIRoot>().transform;
            var widget = this.GetComponent<UIWidget>();

            SetDepths(depth);
            widget.SetAnchor(transform.parent.gameObject, 0, 0, 0, 0);

            // Anchors are fractions of the parent. With a width of 0.3, the sides sit at 0.35 and
            // 0.65.
            widget.leftAnchor.relative = 0.5f - this.relativeSize.x / 2;
            widget.rightAnchor.relative = 0.5f + this.relativeSize.x / 2;

            widget.topAnchor.relative = 0.5f + this.relativeSize.y / 2;
            widget.bottomAnchor.relative = 0.5f - this.relativeSize.y / 2;

            transform.localScale = Vector3.one;
            widget.UpdateAnchors();
        }

        Show();
    }

    private void SetDepths(int baseDepth)
    {
        this._SetDepths(baseDepth, transform);
    }

    /// <summary>
    /// Each level of children gets one more depth than its parent. Every transform in the tree
    /// needs a UIWidget.
    /// </summary>
    private void _SetDepths(int depth, Transform root)
    {
        var widget = root.GetComponent<UIWidget>();
        widget.depth = depth;

        foreach (Transform child in root)
        {
            _SetDepths(depth + 1, child);
        }
    }

    public void Accept()
    {
        // Accept and Reject need a pending config; reading Value from an empty nullable throws.
        this.Configuration.Value.OnAccept();
        this.Configuration = null;

        Hide();
    }

    public void Reject()
    {
        this.Configuration.Value.OnReject();
        this.Configuration = null;

        Hide();
    }
}
