using Pelnerix.OMG.Audio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives Scenes/MiniGame: one button per mini-game of the library; choosing one shows its level
/// stars (unlocked up to its saved level), and Play starts it as a solo round at the chosen level.
/// Back returns to the main scene.
/// </summary>
public class MiniGameSelectionController : MonoBehaviour
{
    public RectTransform GameList;
    public GameObject GameButtonPrefab;
    public LevelSelectionDialog LevelSelectionPrefab;
    public RectTransform LevelPanel;
    public Button PlayButton;
    public Text BestScoreText;

    private LevelSelectionDialog _levelSelection;
    private int _selectedGameId = -1;

    private void Start()
    {
        PlayButton.onClick.AddListener(Play);
        PlayButton.interactable = false;
        MiniGameLibrary.Instance.ForEachMiniGame(AddToList);

        if(GlobalInputManager.Instance != null)
        {
            GlobalInputManager.Instance.OnBack(() => SceneHandler.Load(SceneHandler.Main));
        }
    }

    private void AddToList(MiniGameView game)
    {
        GameObject btn = Instantiate(GameButtonPrefab, GameList, false);
        btn.name = "btn_game" + game.Id;
        btn.GetComponentInChildren<Text>().text = game.GetTranslatedName();
        int gameId = game.Id;
        btn.GetComponent<Button>().onClick.AddListener(() => SelectGame(gameId));
    }

    private void SelectGame(int gameId)
    {
        AudioManager.Play("event:/GUI/GUI_Panel");
        _selectedGameId = gameId;

        if(_levelSelection != null)
        {
            Destroy(_levelSelection.gameObject);
        }

        _levelSelection = Instantiate(LevelSelectionPrefab, LevelPanel, false);
        _levelSelection.name = "LevelSelection";
        MiniGameSave save = MiniGameLibrary.Instance.GetMiniGameView(gameId).Save;
        _levelSelection.CurrentLevel = save.Level;
        BestScoreText.text = save.BestScore.ToString();
        _levelSelection.InitStars();
        PlayButton.interactable = true;
    }

    private void Play()
    {
        if(_selectedGameId < 0)
        {
            return;
        }

        // A solo round: any versus info left by an earlier challenge is dropped.
        GameHandler.Instance.MiniGameVersusInfo = null;
        GameHandler.Instance.SelectMiniGame(_selectedGameId, _levelSelection.SelectedLevel);
    }
}
