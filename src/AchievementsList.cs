using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every achievement the game knows; AchievementManager registers them all at start.
/// </summary>
[Serializable]
public class AchievementsList : ScriptableObject
{
    [JsonData]
    public List<AchievementData> AchievementDatas = new List<AchievementData>();
}
