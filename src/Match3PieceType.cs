/// <summary>
/// Match-3 piece colours (0-4, the index of the colour counters) and the monster.
/// </summary>
public enum Match3PieceType
{
    BLUE,
    GREEN,
    PURPLE,
    RED,
    YELLOW,
    MONSTER
}
