/// <summary>
/// The kinds of reward of the wheel's segments.
/// </summary>
public enum SpinWheelRewardType
{
    Kamas,
    Gems,
    Food,
    Treatment,
    Custom,
    Decoration
}
