/// <summary>
/// The corner of the room a decoration slot stands in.
/// </summary>
public enum DecorationPositionType
{
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
}
