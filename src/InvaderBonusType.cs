/// <summary>
/// Bonuses the invader pet can pick up (names as the game spells them).
/// </summary>
public enum InvaderBonusType
{
    Invicibility,
    Speed,
    RocketLauncher,
    Laser,
    Life
}
