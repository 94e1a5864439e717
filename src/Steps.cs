/// <summary>
/// Tutorial steps named by the code, with the tutorial id they close. The food step is the pet's
/// first wish.
/// </summary>
public enum Steps
{
    Food = TutorialType.PetDesireTuto
}
