/// <summary>
/// The ways a lost round or spin can be played again.
/// </summary>
public enum RelaunchType
{
    Gems,
    Ad
}
