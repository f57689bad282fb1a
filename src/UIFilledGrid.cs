using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A widget whose active child widgets share its rectangle in equal cells, in one line along its
/// longer side: left to right when it is wider than tall, else top to bottom. A child whose
/// widget is disabled still takes its cell. Set repositionNow after adding or removing children;
/// the cells are also laid out again when the number of children changes (a child destroyed
/// during a frame only leaves at its end).
/// </summary>
public class UIFilledGrid : UIWidget
{
    public bool repositionNow;

    private int cellsLaidOut = -1;

    private void LateUpdate()
    {
        List<UIWidget> cells = new List<UIWidget>();
        foreach (Transform child in transform)
        {
            UIWidget cell = child.GetComponent<UIWidget>();
            if (cell != null && child.gameObject.activeSelf)
            {
                cells.Add(cell);
            }
        }

        if (!repositionNow && cells.Count == cellsLaidOut)
        {
            return;
        }
        repositionNow = false;
        cellsLaidOut = cells.Count;

        bool horizontal = width >= height;
        for (int i = 0; i < cells.Count; i++)
        {
            // With 4 cells in a row, the third spans 0.5 to 0.75 of the width.
            float from = (float)i / cells.Count;
            float to = (float)(i + 1) / cells.Count;
            UIWidget cell = cells[i];
            cell.SetAnchor(gameObject, 0, 0, 0, 0);
            if (horizontal)
            {
                cell.leftAnchor.relative = from;
                cell.rightAnchor.relative = to;
            }
            else
            {
                cell.topAnchor.relative = 1f - from;
                cell.bottomAnchor.relative = 1f - to;
            }
            cell.UpdateAnchors();
        }
    }
}
