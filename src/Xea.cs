/// <summary>
/// The scramble of values kept in memory. Its own inverse: the setters and the getters both apply it.
/// </summary>
public static class Xea
{
    public static string Of(this string s)
    {
        // Each character XOR a fixed mask: applied twice, the mask cancels out.
        char[] c = s.ToCharArray();
        for (int i = 0; i < c.Length; i++) c[i] = (char)(c[i] ^ 0x5A3C);
        return new string(c);
    }
}
