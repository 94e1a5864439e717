using System;

/// <summary>
/// One stage of life for one evolution type: how the pet of that age and type reacts to care.
/// Delays are the seconds one gauge point lasts; factors scale an item's effect. Rows come from
/// Resources/EvolutionList.json.
/// </summary>
[Serializable]
public class LocalEvolution
{
    public AgeType AgeType;
    public EvolutionType EvolutionType;
    /// <summary>
    /// Suffix of the animation and texture names; empty for the baby.
    /// </summary>
    public string AnimName = string.Empty;
    public float EatHappinessFactor = 1f;
    public float EatHungrinessFactor = 1f;
    public float CleanHappinessFactor = 1f;
    public float HealHappinessMalusFactor = 1f;
    public float PlayDirtinessFactor = 1f;
    public float IllnessDelay;
    public float EnergyDelay;
    public float HappinessDelay;

    /// <summary>
    /// The stage's length and scale. A pet gone to the garden keeps the last stage's.
    /// </summary>
    public Age GetAge()
    {
        switch (AgeType)
        {
            case AgeType.BABY:
            case AgeType.INFANT:
                return Ages.Baby;
            case AgeType.CHILD:
                return Ages.Child;
            case AgeType.ADULT:
                return Ages.Adult;
            default:
                return Ages.Elder;
        }
    }

    public LocalEvolution Clone()
    {
        return (LocalEvolution) MemberwiseClone();
    }

    public override string ToString()
    {
        return AgeType + "/" + EvolutionType;
    }
}
