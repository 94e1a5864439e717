using System;

/// <summary>
/// Food: what one serving gives the pet. The shop header and tooltip show the non-zero stats.
/// </summary>
[Serializable]
public class FoodItemInfo : ItemInfo
{
    public int Health;
    public int Happiness;
    public int Satiety;
    public int Calories;
    public int EnergyBonus;

    public FoodItemInfo()
        : base()
    {
    }

    /// <summary>
    /// True when any stat is non-zero.
    /// </summary>
    public bool HasCharacs()
    {
        return Health != 0 || Happiness != 0 || Satiety != 0 || Calories != 0 || EnergyBonus != 0;
    }

    public override int BonusHealth()
    {
        return Health;
    }

    public override int BonusHappiness()
    {
        return Happiness;
    }

    public override int BonusSatiety()
    {
        return Satiety;
    }

    public override int BonusCalories()
    {
        return Calories;
    }

    public override int BonusEnergy()
    {
        return EnergyBonus;
    }
}
