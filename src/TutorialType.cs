/// <summary>
/// Tutorial ids (User.Tutorials) named by the code.
/// </summary>
public enum TutorialType
{
    PetDesireTuto = 5
}
