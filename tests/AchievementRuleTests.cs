using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Issue 11: the mask and challenge-grouping rules, in-process on the game's own library and
/// manager (made once, as the first scene makes them, from the data files).
/// </summary>
public class AchievementRuleTests
{
    private static readonly object Gate = new object();

    private static AchievementManager Manager()
    {
        lock (Gate)
        {
            if (AchievementManager.Instance == null)
            {
                new GameObject("MiniGameLibrary").AddComponent<MiniGameLibrary>();
                new GameObject("AchievementManager").AddComponent<AchievementManager>();
            }
            return AchievementManager.Instance;
        }
    }

    [Fact]
    public void EachMiniGameHoldsThreeChallengesOfItsOwnHundredWithDistinctDifficulties()
    {
        AchievementManager manager = Manager();
        List<int> games = new List<int>();
        MiniGameLibrary.Instance.ForEachMiniGame(view => games.Add(view.Id));
        Assert.NotEmpty(games);
        int replaced = 0;
        foreach (int game in games)
        {
            MiniGameView view = MiniGameLibrary.Instance.GetMiniGameView(game);
            List<int> current = view.Save.CurrentAchievements;
            Assert.Equal(3, current.Count);
            Assert.All(current, id => Assert.InRange(id, (game + 1) * 100, (game + 1) * 100 + 99));
            Assert.Equal(3, current.Select(id => manager.GetAchievementData(id).AchievementDifficulty).Distinct().Count());
            Assert.All(current, id => Assert.Equal(AchievementType.CHALLENGE, manager.GetAchievementData(id).AchievementType));

            // A replacement (where the group has another challenge of that difficulty) comes
            // from the same group and keeps the difficulties distinct.
            int old = current[0];
            AchievementDifficulty difficulty = manager.GetAchievementData(old).AchievementDifficulty;
            if (!manager.GetAchievementDatasByType(AchievementType.CHALLENGE).Any(a => a.Id / 100 - 1 == game && a.Id != old && a.AchievementDifficulty == difficulty))
            {
                continue;
            }
            replaced++;
            int picked = view.PickAndSetNewAchievement(old);
            Assert.NotEqual(old, picked);
            Assert.InRange(picked, (game + 1) * 100, (game + 1) * 100 + 99);
            Assert.DoesNotContain(old, current);
            Assert.Equal(3, current.Select(id => manager.GetAchievementData(id).AchievementDifficulty).Distinct().Count());
        }
        Assert.True(replaced > 0);
    }

    [Fact]
    public void AMaskCountsEachKnownMiniGameOnce()
    {
        Manager();
        AchievementData data = ScriptableObject.CreateInstance<AchievementData>();
        data.Id = 99001;
        data.MaxValue = 3;
        data.IsMask = true;
        Achievement achievement = new Achievement(data);
        int mask = 0;
        FlagsHelper.Set(ref mask, 0);
        FlagsHelper.Set(ref mask, 2);
        FlagsHelper.Set(ref mask, 2);
        Assert.True(FlagsHelper.IsSet(mask, 2));
        Assert.False(FlagsHelper.IsSet(mask, 1));

        achievement.Value = mask;
        Assert.Equal(2, achievement.Value);
        Assert.False(achievement.IsComplete());
        // A flag of no mini-game is not counted.
        achievement.AddToMaskValue(30);
        Assert.Equal(2, achievement.Value);
        // A mask naming more games than the maximum is refused; the old value stays.
        achievement.Value = 0b1111;
        Assert.Equal(2, achievement.Value);
        achievement.AddToMaskValue(1);
        Assert.Equal(3, achievement.Value);
        Assert.True(achievement.IsComplete());
    }

    [Fact]
    public void ASavedMaskIsReadBackAsSavedAndThenCollected()
    {
        Manager();
        AchievementData data = ScriptableObject.CreateInstance<AchievementData>();
        data.Id = 99002;
        data.MaxValue = 3;
        data.IsMask = true;
        Achievement played = new Achievement(data);
        played.AddToMaskValue(0);
        played.AddToMaskValue(2);

        // The raw mask (flags 0 and 2, above MaxValue as a number) comes back unchanged.
        Achievement loaded = new Achievement(data) { SavedValue = played.SavedValue };
        Assert.Equal(played.SavedValue, loaded.SavedValue);
        Assert.Equal(2, loaded.Value);
        loaded.SavedValue = -1;
        Assert.True(loaded.IsCollected());
    }
}
