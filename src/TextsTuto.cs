/// <summary>
/// Tutorial bubble texts (TUTO_{id}) of the first daily gift.
/// </summary>
public static class TextsTuto
{
    public const int DonjonQuest = 52;
    public const int DonjonQuest2 = 53;
}
