/// <summary>
/// Infinite jump platforms: plain, high bounce, breaking, sliding.
/// </summary>
public enum InfinitePlatformType
{
    Normal,
    BigJump,
    Fragile,
    Moving
}
