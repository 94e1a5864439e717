/// <summary>
/// Bonuses of the shooter pet (names as the game spells them).
/// </summary>
public enum ShooterBonusType
{
    Invincincibility,
    Freeze,
    Magnet,
    Shoot,
    Life,
    Satelites
}
