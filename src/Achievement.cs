/*
 * Wraps one AchievementData with the player's progress, held in a single int. For ordinary
 * achievements the int is a counter capped at MaxValue. For mask achievements it is a set of mini
 * game flags, and progress is how many mini games are flagged. The value -1 means the reward was
 * collected. SavedValue reads and writes the raw int for saving, while Value gives the progress
 * that IsComplete and IsCollected use.
 */
using UnityEngine;

public class Achievement
{
    private int _value;
    
    private AchievementData _data;
    
    public Achievement(AchievementData data)
    {
        _data = data;
    }
    
    public int SavedValue
    {
        get { return _value; }
        set
        {
            // A mask is stored raw, as saved. Other input is clamped to -1..MaxValue. With
            // MaxValue 10, an input of 15 is stored as 10.
            _value = IsMask ? value : Mathf.Clamp(value, -1, MaxValue);
        }
    }
    
    public int Value
    {
        get
        {
            // Zero and -1 pass through unchanged, so a collected mask still reads -1. Example: a
            // mask with three mini games flagged reads 3.
            if (IsMask && _value > 0)
            {
                return CountMiniGamesInMask(_value);
            }
            return _value;
        }
        set
        {
            if (IsMask)
            {
                // A mask that would count more than MaxValue mini games is dropped, and the stored
                // value stays as it was.
                if (value == -1 || CountMiniGamesInMask(value) <= MaxValue)
                {
                    _value = value;
                }
                return;
            }
            // Only the upper bound is applied here. Unlike SavedValue, values below -1 are kept.
            if (value > MaxValue)
            {
                value = MaxValue;
            }
            _value = value;
        }
    }
    
    public int Id
    {
        get { return _data.Id; }
    }
    
    public string GetTranslatedDescription()
    {
        var translationBase = TranslationBase.Instance;
        return translationBase != null ? translationBase.GetTranslationFor("achievement_" + _data.Event, MaxValue.ToString()) : "unknown";
    }
    
    public bool IsComplete()
    {
        return Value >= _data.MaxValue;
    }
    
    public bool IsCollected()
    {
        return Value == -1;
    }
    
    public bool IsFinished()
    {
        return IsComplete() || IsCollected();
    }
    
    public bool IsMask
    {
        get { return _data.IsMask;}
    }
    
    public void AddToMaskValue(byte value)
    {
        FlagsHelper.Set(ref _value,value);
    }

    /// <summary>
    /// Asks FlagsHelper.IsSet about each mini game id known to MiniGameLibrary, with the id cast to
    /// byte, and counts the hits.
    /// </summary>
    public int CountMiniGamesInMask(int value)
    {
        var count = 0;
        MiniGameLibrary.Instance.ForEachMiniGame(a =>
        {
            if (FlagsHelper.IsSet(value,(byte) a.Id))
            {
                count++;
            }
        });
        return count;
    }
    
    public int MaxValue
    {
        get { return _data.MaxValue; }
    }
    
    public object RewardValue
    {
        get { return _data.RewardValue; }
    }
    
    public AchievementEvent AchievementEvent
    {
        get { return _data.Event; }
    }
}
