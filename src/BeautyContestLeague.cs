/// <summary>
/// The five Elo bands of a contest season, from the lowest to the highest. NONE is no league.
/// </summary>
public enum BeautyContestLeague
{
    NONE = 0,
    BRONZE = 1,
    SILVER = 2,
    GOLD = 3,
    PLATINUM = 4,
    DIAMOND = 5
}
