/// <summary>
/// Stats shown in the shop header. Each value is the face icon column of the evolution that the
/// stat drives (see EvolutionType).
/// </summary>
public enum Stat
{
    BEAUTY = 2,
    DIRTINESS = 4,
    CALORIE = 5
}
