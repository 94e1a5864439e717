/*
 * Fills one achievement card from AchievementManager: the text comes from the player's
 * achievement, the maximum and reward from its data, and a collected achievement always shows as
 * full.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One goal card: its description, its progress as a bar and as "value / max", and its
/// difficulty.
/// </summary>
public class AchievementView : MonoBehaviour
{
    public Text DescriptionText;
    public Text ProgressionText;
    public Image ProgressBar;
    public Text RewardText;

    public int AchievementId { get; private set; }
    public int Difficulty { get; private set; }

    public void Init(int achievementId)
    {
        // This overload reads the difficulty from the achievement data; the other lets the caller
        // set it.
        Init(achievementId, (int) AchievementManager.Instance.GetAchievementData(achievementId).AchievementDifficulty);
    }

    public void Init(int achievementId, int difficulty)
    {
        AchievementId = achievementId;
        Difficulty = difficulty;

        AchievementData data = AchievementManager.Instance.GetAchievementData(achievementId);
        Achievement achievement = AchievementManager.Instance.GetAchievement(achievementId);
        // A missing achievement shows 0 and an empty description; a negative value is clamped to
        // 0.
        int value = achievement != null ? Mathf.Max(0, achievement.Value) : 0;
        if(achievement != null && achievement.IsCollected())
        {
            value = data.MaxValue;
        }

        DescriptionText.text = achievement != null ? achievement.GetTranslatedDescription() : "";
        ProgressionText.text = value + " / " + data.MaxValue;
        // E.g. value 3 of max 10 shows "3 / 10" and a bar filled to 0.3; a max of 0 leaves the bar
        // empty instead of dividing by zero.
        ProgressBar.fillAmount = data.MaxValue > 0 ? (float) value / data.MaxValue : 0f;
        RewardText.text = data.RewardValue.ToString();
    }
}
