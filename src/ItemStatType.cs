/// <summary>
/// The pet characteristic a skin or decoration raises.
/// </summary>
public enum ItemStatType
{
    NoStat,
    DirtinessBonus,
    MaliceBonus,
    WeightBonus,
    KindnessBonus,
    BeautyBonus,
    MeasuredBonus,
    InventoryExtentionBonus,
    PetDurationBonus
}
