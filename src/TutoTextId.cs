/// <summary>
/// Tutorial bubble texts (TUTO_{id}) of the pet's first wish.
/// </summary>
public static class TutoTextId
{
    public const int PetDesireTuto1 = 44;
    public const int PetDesireTuto2 = 45;
}
