/// <summary>
/// Bit flags in an int mask, by bit index.
/// </summary>
public static class FlagsHelper
{
    public static bool IsSet(int mask, int bit)
    {
        return (mask & (1 << bit)) != 0;
    }

    public static void Set(ref int mask, int bit)
    {
        mask |= 1 << bit;
    }
}
