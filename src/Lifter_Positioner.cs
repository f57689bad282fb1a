using UnityEngine;

/// <summary>
/// Sits on the legged enemy and sets how high its body rides over its legs. A leg that finds no
/// ground under it calls SetLower, and the body (the enemy's model) sinks toward maxLowering so
/// the foot can reach; in frames without that call it rises back to its standing height.
/// SetDefault puts it back at once.
/// </summary>
public class Lifter_Positioner : MonoBehaviour
{
    public float maxLowering = 1f;
    /// <summary>
    /// Units a second, both sinking and rising, scaled by the enemy's size and speed factor.
    /// </summary>
    public float speed = 2f;

    Enemy_CharacterController enemy;
    Vector3 standingPosition;
    bool hasStandingPosition;
    float lowering;
    bool lower;

    /// <summary>
    /// Asks for a lower body this frame.
    /// </summary>
    public void SetLower()
    {
        lower = true;
    }

    public void SetDefault()
    {
        lower = false;
        lowering = 0f;
        Place();
    }

    void LateUpdate()
    {
        float scale = transform.localScale.y;
        float step = speed * scale * Time.deltaTime * (enemy ? enemy.speedFactor : 1f);
        float goal = lower ? maxLowering * scale : 0f;
        lowering = lowering < goal ? Mathf.Min(lowering + step, goal) : Mathf.Max(lowering - step, goal);
        lower = false;
        Place();
    }

    /// <summary>
    /// The model's standing place is taken, relative to the enemy, the first time it is placed.
    /// </summary>
    void Place()
    {
        if (!enemy)
        {
            enemy = GetComponent<Enemy_CharacterController>();
        }
        if (!enemy || !enemy.model)
        {
            return;
        }
        if (!hasStandingPosition)
        {
            standingPosition = transform.InverseTransformPoint(enemy.model.position);
            hasStandingPosition = true;
        }
        enemy.model.position = transform.TransformPoint(standingPosition) - transform.up * lowering;
    }
}
