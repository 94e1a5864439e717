/// <summary>
/// Scenes/Tutorial: the egg creation of a player who has not done tutorial 0, with its bubbles:
/// choosing the breed and name, tapping the egg, then the hatched pet. Tutorial 0 is marked done
/// when it first shows (User.ShowTutorial), so the next new pet goes to Scenes/EggCreation.
/// </summary>
public class TutorialSceneHandler : EggCreationSceneHandler
{
    private const int Tutorial = 0;
    private const int ChooseText = 1;
    private const int TapEggText = 2;
    private const int HatchedText = 3;

    protected override void Start()
    {
        base.Start();
        User.Instance.ShowTutorial(Tutorial, ChooseText, null);
    }

    protected override void OnEggShown()
    {
        User.Instance.ShowTutorial(Tutorial, TapEggText, null);
    }

    protected override void OnHatched()
    {
        User.Instance.ShowTutorial(Tutorial, HatchedText, () =>
        {
            User.Instance.UnlockTuto(Tutorial);
            base.OnHatched();
        }, GameHandler.Instance.PetDataController.Name);
    }
}
