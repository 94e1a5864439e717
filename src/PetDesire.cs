/// <summary>
/// One kind of wish with its current weight and the item (or mini-game id) it asks for.
/// </summary>
public class PetDesire
{
    public PetDesireManager.DesireType DesireType;
    public int LinkedItemId = -1;
    public float Weight;

    public PetDesire(PetDesireManager.DesireType desireType)
    {
        DesireType = desireType;
    }
}
