using System;
using UnityEngine;

/// <summary>
/// The pet's tuning values, read from Resources/PetSettings.json. Gauges run from 0 to
/// DEFAULT_MAX_VALUE; every duration is in seconds of game time.
/// </summary>
[Serializable]
public class PetSettings : ScriptableObject
{
    [Header("Gauges")]
    public float DEFAULT_MAX_VALUE;
    public float GLOBAL_TICK_DURATION;
    /// <summary>
    /// Seconds for one unit of Weight to turn into WeightTendency.
    /// </summary>
    public float WEIGHT_AVERAGE_DURATION;
    public float DIRTINESS_MIN_THRESHOLD;
    public float DIRTINESS_WITH_EAT;
    public float DIRTINESS_WITH_PLAY;
    /// <summary>
    /// Seconds for one poo to add one point of Dirtiness.
    /// </summary>
    public float DIRTINESS_DURATION;
    /// <summary>
    /// Seconds for one point of Hungriness to go (doubled while asleep).
    /// </summary>
    public float HUNGRINESS_DELAY;
    /// <summary>
    /// Seconds of eating (full stomach) for one poo.
    /// </summary>
    public float DEFECATE_DELAY;
    /// <summary>
    /// Energy per EnergyDelay: lost awake (negative), won asleep (positive).
    /// </summary>
    public float AWAKE_ENERGY_BONUS;
    public float SLEEP_ENERGY_BONUS;
    /// <summary>
    /// Energy and Hungriness under this value make the pet tired or starving; Happiness under it
    /// lets an oriented pet refuse.
    /// </summary>
    public float LOW_GAUGE_THRESHOLD;
    /// <summary>
    /// Hungriness at or above this value makes the next meal an overfeed.
    /// </summary>
    public float OVERFEED_THRESHOLD;
    /// <summary>
    /// Seconds a refusal holds.
    /// </summary>
    public float REFUSAL_DURATION;
    /// <summary>
    /// Chance that waking the pet early or eating while dirty or overfed makes it sick.
    /// </summary>
    public float BEHAVIOUR_ILLNESS_CHANCE;
    /// <summary>
    /// The Normal evolution's own share, against the pet's tendencies.
    /// </summary>
    public float NORMAL_EVOLUTION_BASE;
    /// <summary>
    /// Tendency points given by an equipped skin or decoration, per item level.
    /// </summary>
    public float SKIN_STAT_BONUS_BY_LEVEL;
    public float DECORATION_STAT_BONUS_BY_LEVEL;

    [Header("Cleaning and healing")]
    public float CLEAN_HAPPINESS_MALUS;
    public float CLEAN_HAPPINESS_BONUS;
    public float CLEAN_BEAUTY_BONUS;
    public float HEAL_HAPPINESS_MALUS;

    [Header("Desires")]
    public float HAPPINESS_DESIRE_BONUS;
    public float BEAUTY_DESIRE_BONUS;
    public float KINDNESS_AND_MALICE_DESIRE_BONUS;

    [Header("Time away")]
    public float EMPTY_GAUGE_HEALTH_LOSS_DURATION;
    public int MAX_RELOAD_HEALTH_LOSS;
    public float ILLNESS_AVERAGE_DURATION;
    public int POO_MAX_VALUE;

    [Header("Mini-games")]
    public int MiniGameEnergyMaxCount;
    public int MiniGameDefaultEnergyCount;
    public int MiniGameHappinessMaxCount;
    public int MiniGameCaloriesMaxCount;
    public int MiniGameContinueGemCost;
    public int MaxMiniGameLevels;
    public int MaxAchievementsByGame;
    public int VersusMiniGameLevel;

    [Header("Items")]
    public int DefaultBackgroundItemId;
    public int DefaultPooItemId;
    public int IncubatorItemId;

    [Header("Other")]
    public int BeautyContestVoteCount;
    public int SpinWheelRetryGemCost;
}
