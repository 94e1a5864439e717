/*
 * Holds the static definition of one achievement as a ScriptableObject: its id, goal, event, type,
 * reward and difficulty. StringEnumConverter writes the enum fields to JSON as their names.
 */
using System;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

[Serializable]
public class AchievementData : ScriptableObject
{
    [JsonData] public int Id;

    [JsonData] public int MaxValue;

    [JsonData, JsonConverter(typeof(StringEnumConverter))]
    public AchievementEvent Event;

    [JsonData, JsonConverter(typeof(StringEnumConverter))]
    public AchievementType AchievementType;

    [JsonData, JsonConverter(typeof(StringEnumConverter))]
    public AchievementRewardType RewardType;

    [JsonData] public int RewardValue;

    [JsonData, JsonConverter(typeof(StringEnumConverter))]
    public AchievementDifficulty AchievementDifficulty;
    
    [JsonData]
    public bool IsMask = false;
}
