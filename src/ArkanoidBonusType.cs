/// <summary>
/// Arkanoid bonuses.
/// </summary>
public enum ArkanoidBonusType
{
    Magnet
}
