/// <summary>
/// States of the second shooter boss.
/// </summary>
public enum Boss2States
{
    NORMAL,
    MOVING
}
