/*
 * Serializable progress for one mini-game: its level, best score, unlock dates for levels 5 and
 * 10, and the ids of its current achievements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

[System.Serializable]
public class MiniGameSave
{
    [SerializeField]
    private int _id;

    [SerializeField] private int _level;
    public int Level
    {
        get { return _level; }
        // Clamped to 0..MaxMiniGameLevels-1, so 99 with 10 levels stores 9.
        set { _level = Mathf.Clamp(value, 0, PetSettingsHandler.Instance.PetSettings.MaxMiniGameLevels-1); }
    }

    public long BestScore = 0;

    public System.DateTime Level5Date = System.DateTime.Now;
    public System.DateTime Level10Date = System.DateTime.Now;

    public List<int> CurrentAchievements = new List<int>();

    public MiniGameSave(int id)
    {
        _id = id;
    }

    public int Id
    {
        get { return _id; }
    }

    public bool CanDoLevel5()
    {
        // True once the stored date is in the past; the defaults are the creation time.
        return (System.DateTime.Now - Level5Date).TotalSeconds > 0;
    }

    public bool CanDoLevel10()
    {
        return (System.DateTime.Now - Level10Date).TotalSeconds > 0;
    }
}
