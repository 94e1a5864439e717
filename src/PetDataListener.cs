/// <summary>
/// Anything that needs the pet's data controller. GameHandler plugs it at once when the pet is
/// loaded, or later in SetPetData.
/// </summary>
public interface PetDataListener
{
    void PlugToData(PetDataController dataController);
}
