/// <summary>
/// What the shooter pet can touch. EnemyBullet comes first: a bullet prefab is one by default.
/// </summary>
public enum RunnerContentType
{
    EnemyBullet,
    Wall,
    Coin,
    Bonus
}
