/// <summary>
/// The three challenge levels; the value picks the popup animation "open0".."open2".
/// </summary>
public enum AchievementDifficulty
{
    EASY = 0,
    MEDIUM = 1,
    HARD = 2
}
