/// <summary>
/// What an achievement's RewardValue pays.
/// </summary>
public enum AchievementRewardType
{
    ITEM,
    GEMS,
    KAMA,
    TOKEN
}
