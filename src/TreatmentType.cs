/// <summary>
/// What a treatment does to the pet.
/// </summary>
public enum TreatmentType
{
    FullHeal,
    FullHealth,
    FullSaciety,
    FullHappiness,
    FullEnergy,
    WeightLoss,
    Soap,
    RemoveCoughDisease,
    RemoveFlueDisease,
    RemoveSolitaryDisease,
    RemoveVirusDisease,
    AccelerateGrowth10,
    AccelerateGrowth20,
    AccelerateGrowth30,
    DecelerateGrowth,
    Freeze
}
