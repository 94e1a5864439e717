/// <summary>
/// WORLD achievements run all the time; CHALLENGE ones belong to a mini game (Id / 100 - 1).
/// </summary>
public enum AchievementType
{
    WORLD,
    CHALLENGE
}
