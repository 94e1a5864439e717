/*
 * Runtime wrapper around one MiniGame asset and its MiniGameSave. It also manages the game's
 * active achievements, which are drawn at random from AchievementManager. Each draw is rejected if
 * its data is missing, if its difficulty is already held, or if it is the achievement being
 * replaced. ActivateAchievements keeps the list at three entries and rebuilds it when any stored
 * id no longer has data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MiniGameView
{
    private MiniGame _miniGame;

    public bool Disabled { get; private set; }

    public MiniGameView(MiniGame miniGame)
    {
        _miniGame = miniGame;
        Disabled = miniGame.Disabled;
        Save = new MiniGameSave(_miniGame.Id);
    }
    public MiniGameSave Save {get; set;}

    public string SceneName { get { return _miniGame.SceneName; } }

    public string GetTranslatedName()
    {
        var tb = TranslationBase.Instance;
        return tb != null ? tb.GetTranslationFor("mini_game_" + Id) : SceneName;
    }
    public int Id { get { return _miniGame.Id; } }

    public Sprite LogoTexture { get { return _miniGame.Logo; } }

    public void InitAchievements()
    {
        Debug.Log("Init achievements for game "+Id);
        for (var i = 0; i < PetSettingsHandler.Instance.PetSettings.MaxAchievementsByGame; i++)
        {
            PickAndSetNewAchievement(-1);
        }
    }

    //return achievement id picked
    public int PickAndSetNewAchievement(int oldAchievement = -1)
    {
        // The old id is removed before drawing, so its difficulty slot becomes free again.
        if (oldAchievement != -1)
            Save.CurrentAchievements.Remove(oldAchievement);
        
        AchievementData achievementData;
        var count = 1024;
        do
        {
            var achievementId = AchievementManager.Instance.PickRandomAchievementForMiniGame(Id);
            achievementData = AchievementManager.Instance.GetAchievementData(achievementId);
            --count;
        }
        while (count>0 && (achievementData == null || HasAchievementOfSameDifficulty(achievementData) || achievementData.Id == oldAchievement));

        if (count == 0)
        {
            Debug.LogError("No matching achievement found to replace achievement id = "+ oldAchievement + " bad game setting");
        }

        // When all draws are used up, the last draw is still added, unless it found no achievement.
        if (achievementData == null)
            return -1;
        Save.CurrentAchievements.Add(achievementData.Id);

        return achievementData.Id;
    }

    private bool HasAchievementOfSameDifficulty(AchievementData source)
    {
        var e = source.Event;
        var difficulty = source.AchievementDifficulty;
        foreach (var achievementId in Save.CurrentAchievements)
        {
            var achievement = AchievementManager.Instance.GetAchievementData(achievementId);
            if (achievement == null)
                continue;

            // Only difficulty is compared, so two achievements for different events still count as
            // duplicates.
            if (achievement.AchievementDifficulty == difficulty)
                return true;
        }

        return false;
    }

    public void ActivateAchievements()
    {
        // Adds only one achievement, so a list of one entry grows to two here.
        if (Save.CurrentAchievements.Count < 3)
        {
            PickAndSetNewAchievement(-1);
        }

        while (Save.CurrentAchievements.Count > 3)
        {
            Debug.Log("WTF Achievement");
            // Trims down to three entries by removing the fourth until none remain past it.
            Save.CurrentAchievements.RemoveAt(3);
        }

        //update achievement removed
        var needReset = false;
        foreach (var achievementId in Save.CurrentAchievements)
        {
            if (AchievementManager.Instance.GetAchievementData(achievementId) == null)
            {
                needReset = true;
            }
        }

        // A single stale id causes the whole list to be redrawn with MaxAchievementsByGame picks.
        if (needReset)
        {
            Save.CurrentAchievements.Clear();
            InitAchievements();
        }
       

        Save.CurrentAchievements.ForEach(i => { AchievementManager.Instance.ActivateAchievement(i); });
    }

    public void DisactivateAchievements()
    {
        Save.CurrentAchievements.ForEach(i => { AchievementManager.Instance.DisactivateAchievement(i); });
    }
}
