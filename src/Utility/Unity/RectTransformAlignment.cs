/*
 * Lists alignment choices; None is first, so it is the enum's default value.
 */
namespace Utility.Unity
{
    public enum RectTransformAlignment
    {
        None, TopLeft, Top, TopCenter, TopRight, Left, MiddleLeft, Right, MiddleCenter, MiddleRight, BottomLeft, Bottom, BottomCenter, BottomRight
    }
}
