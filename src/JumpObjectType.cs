/// <summary>
/// Kind of an infinite jump board object; coins are pulled by the magnet.
/// </summary>
public enum JumpObjectType
{
    PLATFORM,
    COIN,
    METEOR
}
