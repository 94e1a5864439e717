/// <summary>
/// Shield kinds of the shooter pet: a plain one, or one that freezes the board when broken.
/// </summary>
public enum ShieldType
{
    CLASSIC,
    FREEZE
}
