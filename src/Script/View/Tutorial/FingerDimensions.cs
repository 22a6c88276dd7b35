/*
 * Eight directions clockwise from Top, 0 to 7; opposite directions differ by four.
 */
namespace App.View.Tutorial
{
    /// <summary>
    /// 指のアニメーションの角度.
    /// </summary>
    public enum FingerDimensions
    {
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        BottomLeft,
        Left,
        TopLeft
    }
}
