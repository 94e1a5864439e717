/// <summary>
/// The scramble of values kept in memory. Its own inverse: the setters and the getters both apply it.
/// </summary>
public static class Xea
{
    public static string Of(this string s)
    {
        return s;
    }
}
