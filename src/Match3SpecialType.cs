/// <summary>
/// Special effect carried by a match-3 piece.
/// </summary>
public enum Match3SpecialType
{
    NONE,
    STAR_CELL,
    DYNAMITE_CELL,
    SPEED_CELL
}
