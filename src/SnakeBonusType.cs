/// <summary>
/// Snake bonuses: coins, a shield, a bomb.
/// </summary>
public enum SnakeBonusType
{
    COIN,
    INVUL,
    BOMB
}
