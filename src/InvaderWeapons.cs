/// <summary>
/// Weapon of the invader pet or of a monster.
/// </summary>
public enum InvaderWeapons
{
    None,
    RocketLauncher,
    Laser
}
