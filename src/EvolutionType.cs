/// <summary>
/// The pet's evolution tendencies. The values are the columns of the pet face icons
/// (UiFriendUtils) and follow DayOfWeek for the gondola of the day (Sunday is None).
/// </summary>
public enum EvolutionType
{
    None = 0,
    Normal = 1,
    Gorgeous = 2,
    Evil = 3,
    Dirty = 4,
    Fat = 5,
    Reflection = 6
}
