/// <summary>
/// The pet's ages, in the order a pet goes through them; the value is the age kept in saves
/// (4: moved to the garden).
/// </summary>
public enum AgeType
{
    BABY = 0,
    CHILD = 1,
    ADULT = 2,
    MATURE = 3,
    GARDEN = 4,
    INFANT = 5
}
