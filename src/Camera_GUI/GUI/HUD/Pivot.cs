/*
 * Anchor points for HUD placement, numbered from Centre at 0. The Corner and underscore variants
 * are separate values despite their similar names.
 */
namespace Camera_GUI.GUI.HUD
{
    public enum Pivot
    {
        Centre,
        Left,
        Right,
        Top,
        Bottom,
        LeftTop,
        LeftBottom,
        RightTop,
        RightBottom,
        LeftBottomCorner,
        RightBottomCorner,
        LeftTopCorner,
        RightTopCorner,
        Left_Top,
        Left_Bottom,
        Right_Top,
        Right_Bottom
    }
}
