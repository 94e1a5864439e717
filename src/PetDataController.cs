using System;
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Swf;
using UnityEngine;

/// <summary>
/// Wraps the PetData of one pet: clamps the gauges, tells listeners of each change with the
/// change that was asked for, and holds the rules of needs, sickness, poos, growth, evolution
/// rates and refusals. PetData may be null (no pet yet, or one just deleted); the identity
/// getters then give null, 0, or now for the birth date.
/// </summary>
public class PetDataController
{
    public delegate void OnValueUpdateHandler(PetDataController value, float delta);

    public event OnValueUpdateHandler OnHappinessUpdate;
    public event OnValueUpdateHandler OnKindnessUpdate;
    public event OnValueUpdateHandler OnMaliceUpdate;
    public event OnValueUpdateHandler OnDirtinessTendencyUpdate;
    public event OnValueUpdateHandler OnWeightTendencyUpdate;
    public event OnValueUpdateHandler OnBeautyUpdate;

    private const int DiseaseCount = 4;
    private const int MelancholyState = 4;
    private const int FrozenState = 9;
    private static readonly int[] GrowthStates = { 6, 7, 8 };

    public PetData PetData { get; set; }

    private static PetSettings Settings
    {
        get { return PetSettingsHandler.Instance.PetSettings; }
    }

    private float Max
    {
        get { return Settings.DEFAULT_MAX_VALUE; }
    }

    #region Identity

    public string Uid
    {
        get { return PetData == null ? null : PetData.Uid; }
    }

    public string Name
    {
        get { return PetData == null ? null : PetData.Name; }
    }

    public int MenkoiTypeId
    {
        get { return PetData == null ? 0 : PetData.MenkoiTypeId; }
    }

    public PetType PetType
    {
        get { return PetType.Get(MenkoiTypeId); }
    }

    public DateTime StartDate
    {
        get { return PetData == null ? DateTime.Now : PetData.StartDate; }
    }

    public DateTime SaveDate
    {
        get { return PetData.SaveDate; }
    }

    public DateTime LastGiftDate
    {
        get { return PetData.LastGiftDate; }
        set { PetData.LastGiftDate = value; }
    }

    public int ConsecutifGift
    {
        get { return PetData.ConsecutivDays; }
        set { PetData.ConsecutivDays = value; }
    }

    /// <summary>
    /// Whole days since birth.
    /// </summary>
    public int Age
    {
        get { return PetData == null ? 0 : (DateTime.Now - PetData.StartDate).Days; }
    }

    public int PooCount
    {
        get { return PetData.PooPositions.Count; }
    }

    public List<SerializableVector3> PooPositions
    {
        get { return PetData.PooPositions; }
    }

    public List<PetRefusal> Refusals
    {
        get { return PetData.Refusals; }
    }

    public LocalEvolution CurrentLocalEvolution
    {
        get { return PetData == null ? null : EvolutionManager.Instance.GetEvolution(PetData.Age, PetData.EvolutionTypeId); }
    }

    #endregion

    #region Gauges

    public float Energy
    {
        get { return PetData.Energy; }
        set { PetData.Energy = Mathf.Clamp(value, 0f, Max); }
    }

    public float Happiness
    {
        get { return PetData.Happiness; }
        set
        {
            float delta = value - PetData.Happiness;
            PetData.Happiness = Mathf.Clamp(value, 0f, Max);
            if (OnHappinessUpdate != null)
            {
                OnHappinessUpdate(this, delta);
            }
        }
    }

    public float Health
    {
        get { return PetData.Health; }
        set { PetData.Health = Mathf.Clamp(value, 0f, Max); }
    }

    public float Hungriness
    {
        get { return PetData.Hungriness; }
        set { PetData.Hungriness = Mathf.Clamp(value, 0f, Max); }
    }

    public float Evolution
    {
        get { return PetData.Evolution; }
        set { PetData.Evolution = Mathf.Clamp(value, 0f, Max); }
    }

    /// <summary>
    /// Not clamped: a tick may leave it just below zero.
    /// </summary>
    public float Weight
    {
        get { return PetData.Weight; }
        set { PetData.Weight = value; }
    }

    public float Dirtiness
    {
        get { return PetData.Dirtiness; }
        set { PetData.Dirtiness = Mathf.Clamp(value, 0f, Max); }
    }

    public float WeightTendency
    {
        get { return PetData.WeightTendency; }
        set
        {
            float old = PetData.WeightTendency;
            PetData.WeightTendency = Mathf.Max(0f, value);
            RaiseTrait(OnWeightTendencyUpdate, old, value);
        }
    }

    public float DirtinessTendency
    {
        get { return PetData.DirtinessTendency; }
        set
        {
            float old = PetData.DirtinessTendency;
            PetData.DirtinessTendency = Mathf.Max(0f, value);
            RaiseTrait(OnDirtinessTendencyUpdate, old, value);
        }
    }

    public float Kindness
    {
        get { return PetData.Kindness; }
        set
        {
            float old = PetData.Kindness;
            PetData.Kindness = Mathf.Max(0f, value);
            RaiseTrait(OnKindnessUpdate, old, value);
        }
    }

    public float Malice
    {
        get { return PetData.Malice; }
        set
        {
            float old = PetData.Malice;
            PetData.Malice = Mathf.Max(0f, value);
            RaiseTrait(OnMaliceUpdate, old, value);
        }
    }

    public float Beauty
    {
        get { return PetData.Beauty; }
        set
        {
            float old = PetData.Beauty;
            PetData.Beauty = Mathf.Max(0f, value);
            RaiseTrait(OnBeautyUpdate, old, value);
        }
    }

    /// <summary>
    /// Traits never go below zero. Listeners hear of a change of at least one point, or of one
    /// that crosses a whole point, so the small drifts of each tick do not each raise a feedback.
    /// </summary>
    private void RaiseTrait(OnValueUpdateHandler handler, float old, float value)
    {
        float delta = value - old;
        if (handler != null && (Math.Abs(delta) >= 1f || Math.Floor(Math.Max(0f, value)) != Math.Floor(old)))
        {
            handler(this, delta);
        }
    }

    public bool HasEmptyGauge()
    {
        return Energy <= 0f || Happiness <= 0f || Hungriness <= 0f || Health <= 0f;
    }

    #endregion

    #region States

    public bool HasState(int state)
    {
        return PetData != null && PetData.States.Contains(state);
    }

    public void AddState(int state)
    {
        if (!PetData.States.Contains(state))
        {
            PetData.States.Add(state);
        }
    }

    public void RemoveState(int state)
    {
        PetData.States.RemoveAll(s => s == state);
    }

    public bool IsSick()
    {
        return GetSickStateId() != -1;
    }

    /// <summary>
    /// The first disease held (0 to 3), or -1.
    /// </summary>
    public int GetSickStateId()
    {
        for (int i = 0; i < DiseaseCount; i++)
        {
            if (HasState(i))
            {
                return i;
            }
        }
        return -1;
    }

    public bool IsSleeping()
    {
        return HasState(PetStates.SleepTime);
    }

    public bool IsFrozen()
    {
        return HasState(FrozenState);
    }

    public bool IsTired()
    {
        return Energy < Settings.LOW_GAUGE_THRESHOLD;
    }

    public bool IsStarving()
    {
        return Hungriness < Settings.LOW_GAUGE_THRESHOLD;
    }

    public bool IsOverFeed()
    {
        return Hungriness >= Settings.OVERFEED_THRESHOLD;
    }

    #endregion

    #region Growth and evolution

    /// <summary>
    /// The growth state held (6, 7 or 8), or -1.
    /// </summary>
    public int GetGrowthState()
    {
        for (int i = GrowthStates.Length - 1; i >= 0; i--)
        {
            if (HasState(GrowthStates[i]))
            {
                return GrowthStates[i];
            }
        }
        return -1;
    }

    /// <summary>
    /// Share of the stage's time a mushroom saves: 0.1, 0.2 or 0.3 for states 6, 7, 8.
    /// </summary>
    public float GetGrowthFactor()
    {
        int state = GetGrowthState();
        return state < 0 ? 0f : (state - 5) * 0.1f;
    }

    public void RemoveGrowthStates()
    {
        foreach (int state in GrowthStates)
        {
            RemoveState(state);
        }
    }

    /// <summary>
    /// The gauge fills in the stage's duration, shortened by the growth factor.
    /// </summary>
    public void UpdateEvolution(float sec)
    {
        LocalEvolution evolution = CurrentLocalEvolution;
        if (evolution == null || PetData.Age >= (int) AgeType.GARDEN)
        {
            return;
        }
        float duration = evolution.GetAge().Duration * (1f - GetGrowthFactor());
        Evolution += sec * Max / duration;
    }

    /// <summary>
    /// Share of each evolution type, from the tendencies plus the bonuses of the equipped skins
    /// and decorations (their level is the quantity owned). Normal has a base share. The shares
    /// add up to 1.
    /// </summary>
    public Dictionary<EvolutionType, double> GetEvolutionRates()
    {
        Dictionary<EvolutionType, double> values = new Dictionary<EvolutionType, double>
        {
            { EvolutionType.Normal, Settings.NORMAL_EVOLUTION_BASE },
            { EvolutionType.Gorgeous, Beauty },
            { EvolutionType.Dirty, DirtinessTendency },
            { EvolutionType.Fat, WeightTendency },
            { EvolutionType.Reflection, Kindness },
            { EvolutionType.Evil, Malice }
        };
        foreach (SerializableSkin skin in PetData.Skins)
        {
            AddItemBonus(values, skin.ItemId, true);
        }
        foreach (int decoration in new[] { PetData.TopLeftDecoration, PetData.TopRightDecoration, PetData.BottomLeftDecoration, PetData.BottomRightDecoration })
        {
            AddItemBonus(values, decoration, false);
        }
        double total = values.Values.Sum();
        List<EvolutionType> keys = values.Keys.ToList();
        foreach (EvolutionType key in keys)
        {
            values[key] = total > 0 ? values[key] / total : (key == EvolutionType.Normal ? 1 : 0);
        }
        return values;
    }

    private static void AddItemBonus(Dictionary<EvolutionType, double> values, int itemId, bool skin)
    {
        ItemInfo info;
        if (itemId <= 0 || ItemManager.Instance == null || !ItemManager.Instance.ItemsInfos.TryGetValue(itemId, out info))
        {
            return;
        }
        EvolutionType type = GetEvolutionTypeFromStat(info.ItemStatType);
        if (!values.ContainsKey(type))
        {
            return;
        }
        int level = Inventory.Instance != null ? Math.Max(1, Inventory.Instance.GetItemQuantity(itemId)) : 1;
        values[type] += skin ? GetSkinItemStatBonusForLevel(level) : GetDecorationItemStatBonusForLevel(level);
    }

    public static EvolutionType GetEvolutionTypeFromStat(ItemStatType statType)
    {
        switch (statType)
        {
            case ItemStatType.DirtinessBonus:
                return EvolutionType.Dirty;
            case ItemStatType.MaliceBonus:
                return EvolutionType.Evil;
            case ItemStatType.WeightBonus:
                return EvolutionType.Fat;
            case ItemStatType.KindnessBonus:
                return EvolutionType.Reflection;
            case ItemStatType.BeautyBonus:
                return EvolutionType.Gorgeous;
            case ItemStatType.MeasuredBonus:
                return EvolutionType.Normal;
            default:
                return EvolutionType.None;
        }
    }

    public static float GetSkinItemStatBonusForLevel(int level)
    {
        return Math.Max(0, level) * Settings.SKIN_STAT_BONUS_BY_LEVEL;
    }

    public static float GetDecorationItemStatBonusForLevel(int level)
    {
        return Math.Max(0, level) * Settings.DECORATION_STAT_BONUS_BY_LEVEL;
    }

    public static int GetSkinItemStatBonusForLevelForDisplay(int level)
    {
        return Mathf.RoundToInt(GetSkinItemStatBonusForLevel(level));
    }

    public static int GetDecorationItemStatBonusForLevelForDisplay(int level)
    {
        return Mathf.RoundToInt(GetDecorationItemStatBonusForLevel(level));
    }

    #endregion

    #region Needs

    /// <summary>
    /// An empty stomach costs one health point per EMPTY_GAUGE_HEALTH_LOSS_DURATION. (Unhappiness
    /// costs health through Pet's happiness listener.)
    /// </summary>
    public void UpdateHealth(float sec)
    {
        if (sec > 0f && Hungriness <= 0f)
        {
            Health -= sec / Settings.EMPTY_GAUGE_HEALTH_LOSS_DURATION;
        }
    }

    public void UpdateHappiness(float sec)
    {
        LocalEvolution evolution = CurrentLocalEvolution;
        if (evolution == null || sec <= 0f)
        {
            return;
        }
        Happiness -= sec / evolution.HappinessDelay;
    }

    public void UpdateHungriness(float sec)
    {
        if (sec <= 0f)
        {
            return;
        }
        Hungriness -= sec / TotalHungrinessDelay();
    }

    /// <summary>
    /// Awake the pet tires; asleep it rests. A pet whose energy runs out falls asleep.
    /// </summary>
    public void UpdateEnergy(float sec)
    {
        LocalEvolution evolution = CurrentLocalEvolution;
        if (evolution == null || sec <= 0f)
        {
            return;
        }
        Energy += GetCurrentEnergyBonus() * sec / evolution.EnergyDelay;
        if (Energy <= 0f && !IsSleeping())
        {
            AddState(PetStates.SleepTime);
        }
    }

    /// <summary>
    /// Negative while awake, positive while asleep.
    /// </summary>
    public float GetCurrentEnergyBonus()
    {
        return IsSleeping() ? Settings.SLEEP_ENERGY_BONUS : Settings.AWAKE_ENERGY_BONUS;
    }

    /// <summary>
    /// Seconds one point of Hungriness lasts; twice as long asleep.
    /// </summary>
    public float TotalHungrinessDelay()
    {
        return Settings.HUNGRINESS_DELAY * (IsSleeping() ? 2f : 1f);
    }

    /// <summary>
    /// Seconds of digestion per poo; halved by the tapeworm.
    /// </summary>
    public float TotalDefecateDelay()
    {
        return Settings.DEFECATE_DELAY / (HasState(PetStates.SickDiarrhea) ? 2f : 1f);
    }

    /// <summary>
    /// Dirt the poos on the ground add in one tick.
    /// </summary>
    public float GetTickDirtiness()
    {
        float dirt = PooCount * Settings.GLOBAL_TICK_DURATION / Settings.DIRTINESS_DURATION;
        return GetSickStateId() == PetStates.SickDiarrhea ? dirt / 2f : dirt;
    }

    /// <summary>
    /// Per tick, the chance to poo grows with the fullness of the stomach.
    /// </summary>
    public bool IsDefecating()
    {
        if (PooCount >= Settings.POO_MAX_VALUE)
        {
            return false;
        }
        float chance = Settings.GLOBAL_TICK_DURATION / TotalDefecateDelay() * (Hungriness / Max);
        return UnityEngine.Random.value < chance;
    }

    /// <summary>
    /// Drops a poo on the ground in front of the pet.
    /// </summary>
    public void DoDefecate()
    {
        if (PooCount >= Settings.POO_MAX_VALUE)
        {
            return;
        }
        float x = UnityEngine.Random.Range(-2f, 2f);
        float y = UnityEngine.Random.Range(-3.2f, -2.2f);
        PooPositions.Add(new SerializableVector3(x, y, 0f));
    }

    #endregion

    #region Illness

    /// <summary>
    /// Per tick, a pet older than a day falls ill once in ILLNESS_AVERAGE_DURATION on average.
    /// </summary>
    public bool IsFallingIllByTime()
    {
        if ((DateTime.Now - StartDate).TotalDays < 1)
        {
            return false;
        }
        return UnityEngine.Random.value < Settings.GLOBAL_TICK_DURATION / Settings.ILLNESS_AVERAGE_DURATION;
    }

    /// <summary>
    /// Woken early (0): a cold may follow. Eating (1): only a dirty or overfed pet can catch the
    /// tapeworm.
    /// </summary>
    public bool IsFallingIllByBehaviour(int disease)
    {
        if (disease == PetStates.SickDiarrhea && !(Dirtiness > Settings.DIRTINESS_MIN_THRESHOLD || IsOverFeed()))
        {
            return false;
        }
        return UnityEngine.Random.value < Settings.BEHAVIOUR_ILLNESS_CHANCE;
    }

    #endregion

    #region Desires and refusals

    public bool IsBontarianDesire()
    {
        return Kindness >= Malice;
    }

    /// <summary>
    /// An unhappy pet of good leaning refuses what a bad one would want.
    /// </summary>
    public bool IsBontarianAngry()
    {
        return Happiness < Settings.LOW_GAUGE_THRESHOLD && Kindness > Malice;
    }

    public bool IsBrakmarianAngry()
    {
        return Happiness < Settings.LOW_GAUGE_THRESHOLD && Malice > Kindness;
    }

    public PetRefusal GetActiveRefusal(PetDesireManager.DesireType desireType)
    {
        return Refusals.FirstOrDefault(r => r.DesireType == desireType);
    }

    /// <summary>
    /// Drops the refusals made more than REFUSAL_DURATION ago (dates are GetTime() seconds).
    /// </summary>
    public void CheckRefusalsDate(float time)
    {
        if (PetData == null)
        {
            return;
        }
        Refusals.RemoveAll(r => time - r.Date > Settings.REFUSAL_DURATION);
    }

    #endregion

    #region Skins and decorations

    public bool IsSkinEquiped(SkinType skinType)
    {
        return PetData.Skins.Any(s => s.SkinType == skinType);
    }

    public bool IsSkinEquiped(int itemId)
    {
        return PetData.Skins.Any(s => s.ItemId == itemId);
    }

    public bool HasEquipedSkinOfType(SkinType skinType)
    {
        return IsSkinEquiped(skinType);
    }

    public SerializableSkin GetEquipedSkinOfType(SkinType skinType)
    {
        return PetData.Skins.FirstOrDefault(s => s.SkinType == skinType);
    }

    public void AddSkin(SkinType skinType, int itemId)
    {
        RemoveSkin(skinType);
        PetData.Skins.Add(new SerializableSkin { SkinType = skinType, ItemId = itemId });
    }

    /// <summary>
    /// The removed skin, or null when the slot was empty.
    /// </summary>
    public SerializableSkin RemoveSkin(SkinType skinType)
    {
        SerializableSkin skin = GetEquipedSkinOfType(skinType);
        if (skin != null)
        {
            PetData.Skins.Remove(skin);
        }
        return skin;
    }

    public bool HasTopDecoration()
    {
        return PetData.TopLeftDecoration > 0 || PetData.TopRightDecoration > 0;
    }

    public bool HasBottomDecoration()
    {
        return PetData.BottomLeftDecoration > 0 || PetData.BottomRightDecoration > 0;
    }

    public int CountEquipedDecorations(int itemId)
    {
        int count = 0;
        foreach (int decoration in new[] { PetData.TopLeftDecoration, PetData.TopRightDecoration, PetData.BottomLeftDecoration, PetData.BottomRightDecoration })
        {
            if (decoration == itemId)
            {
                count++;
            }
        }
        return count;
    }

    #endregion

    #region Time

    /// <summary>
    /// Seconds since birth.
    /// </summary>
    public float GetTime()
    {
        return (float) (DateTime.Now - StartDate).TotalSeconds;
    }

    public string GetFormatedTime()
    {
        TimeSpan age = DateTime.Now - StartDate;
        return string.Format("{0}d {1:00}:{2:00}:{3:00}", age.Days, age.Hours, age.Minutes, age.Seconds);
    }

    #endregion

    #region Notification delays (seconds from now, 0 or less when already so)

    public float SadDelay()
    {
        LocalEvolution evolution = CurrentLocalEvolution;
        return evolution == null ? -1f : (Happiness - Settings.LOW_GAUGE_THRESHOLD) * evolution.HappinessDelay;
    }

    public float HungryDelay()
    {
        return (Hungriness - Settings.LOW_GAUGE_THRESHOLD) * TotalHungrinessDelay();
    }

    public float TiredDelay()
    {
        LocalEvolution evolution = CurrentLocalEvolution;
        if (evolution == null || IsSleeping())
        {
            return -1f;
        }
        return (Energy - Settings.LOW_GAUGE_THRESHOLD) * evolution.EnergyDelay / -Settings.AWAKE_ENERGY_BONUS;
    }

    public float RestedDelay()
    {
        LocalEvolution evolution = CurrentLocalEvolution;
        if (evolution == null || !IsSleeping())
        {
            return -1f;
        }
        return (Max - Energy) * evolution.EnergyDelay / Settings.SLEEP_ENERGY_BONUS;
    }

    /// <summary>
    /// Time for the stomach to empty, then for health to run out at one point per
    /// EMPTY_GAUGE_HEALTH_LOSS_DURATION.
    /// </summary>
    public float DeadDelay()
    {
        return Hungriness * TotalHungrinessDelay() + Health * Settings.EMPTY_GAUGE_HEALTH_LOSS_DURATION;
    }

    #endregion

    public override string ToString()
    {
        return PetData == null ? "no pet" : Name + " (" + Uid + ")";
    }
}
