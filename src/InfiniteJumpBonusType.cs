/// <summary>
/// Infinite jump bonuses: coins, parachute, shield, magnet (aimant), rocket.
/// </summary>
public enum InfiniteJumpBonusType
{
    COIN,
    PARA,
    SHIELD,
    AIMANT,
    ROCKET
}
