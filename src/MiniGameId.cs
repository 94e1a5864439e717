/// <summary>
/// Mini-game ids, equal to the Id of each MiniGameList entry.
/// </summary>
public enum MiniGameId
{
    WhacAMole = 0,
    Match3 = 1,
    Snake = 2,
    InfiniteJump = 3,
    Invader = 4,
    Shooter = 5,
    Arkanoid = 6
}
