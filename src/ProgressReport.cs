/*
 * Shows the lift's progress. Each frame it reads the SpaceLift ratio, clamps it, and only when it
 * changes by more than 0.001 redraws the fill, the completion overlay's alpha and a translated
 * percentage label.
 */
using UnityEngine;
using GameFlow.Level3;

using LocaleLib;

public class ProgressReport : MonoBehaviour
{
    [SerializeField]
    UISprite progressTexture;
    [SerializeField]
    UIWidget completeTexture;
    [SerializeField]
    UILabel percentageLabel;

    /// <summary>
    /// The lookup repeats every frame until a SpaceLift exists.
    /// </summary>
    private SpaceLift Lift
    {
        get
        {
            if (lift == null)
                lift = FindObjectOfType<SpaceLift>();
            return lift;
        }
    }
    SpaceLift lift = null;

    /// <summary>
    /// The -1 start and the true flag make the first Update draw.
    /// </summary>
    float ratio = -1;
    bool needsUpdating = true;

    void Update()
    {
        if (Lift)
            UpdateProgress(Lift.Ratio);

        if(needsUpdating)
        {
            needsUpdating = false;
            progressTexture.fillAmount = ratio;
            // Alpha stays 0 until 85% and rises to 1 at 100%; a ratio of 0.925 gives 0.5.
            float alpha = Mathf.Max(0, (ratio - 0.85f) / 0.15f);
            completeTexture.alpha = alpha;

            // The percentage is truncated, so 0.999 shows 99.
            percentageLabel.text = string.Format(Translator.Translate( "{Percentage_String}"), (int)(ratio * 100));
        }
    }

    public void UpdateProgress(float ratio)
    {
        var newValue = Mathf.Clamp01(ratio);
        if(Mathf.Abs(newValue - this.ratio) > 0.001f)
        {
            this.ratio = newValue;
            needsUpdating = true;
        }
    }
}
