/*
 * Shows an unlock value as that many prefab copies in a grid, tinted with countColor and drawn at
 * the grid's depth. The grid then re-lays them out.
 */
using UnityEngine;
using GameFlow.Unlocks;
public class PropertyCount : MonoBehaviour {

    public string property;
    private int value;
    public UIFilledGrid grid;
    public GameObject countPrefab;
    public Color countColor;

    void Start()
    {
        // A value of 0 or less adds nothing.
        value = Unlock_System.GetUnlock(property).unlock_value;
        for (int i = 0; i < value; i++)
        {
            var go = NGUITools.AddChild(this.grid.gameObject, this.countPrefab);
            go.name = string.Format("Bucket{0:00}", i);

            UIWidget sprite = go.GetComponent<UIWidget>();
            sprite.SetAnchor(grid.transform);
            sprite.depth = grid.depth;
            sprite.color = countColor;
        }

        grid.repositionNow = true;
    }
}
