/*
 * Runs the shared frame around one mini-game. On Start it charges the pet's energy, registers with
 * GameHandler when one exists, shows a level splash and an intro, then waits for a tap. That tap
 * calls StartGame, which hands the level to the IMiniGameHandler on SpecificMiniGameHandler. At
 * the end, OnGameOver waits for that handler's own end coroutine, then either offers a relaunch or
 * shows the end dialog with Coins, Score and a completion value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Pelnerix.OMG.Audio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class CommonMiniGameHandler : MonoBehaviour
{
	/// <summary>
	/// Completion passed to the end dialog in place of LevelCompletion, for versus rounds and for
	/// rounds run without a GameHandler.
	/// </summary>
	public const float VersusCompletionFactor = 0.5f;
	public static CommonMiniGameHandler Instance;

	public GameObject LevelSplashPrefab;
	public GameObject RelaunchPrefab;
	private Text _levelText;

	public GameObject SpecificMiniGameHandler;
	public Canvas MainCanvas;
	public List<RectTransform> AchievementPopups = new List<RectTransform>();
	[HideInInspector]
	public int Level;
	/// <summary>
	/// Resolved in Start from SpecificMiniGameHandler, so that object must carry an
	/// IMiniGameHandler. StartGame, IsGameOver, game over, Clean and Restart all delegate to it.
	/// </summary>
	private IMiniGameHandler _specificMiniGameHandler;
	[HideInInspector]
	private string _coins;
	[HideInInspector]
	public float LevelCompletion;
	private float _score;
	/// <summary>
	/// Holds at most one pending tap action. Update runs it on the next tap and then clears it, so
	/// each prompt uses up exactly one tap.
	/// </summary>
	public Action OnTap;

	/// <summary>
	/// AchievementFeedback reuses this one popup: it is created on first use, hidden when its
	/// animation ends and reactivated on later calls.
	/// </summary>
	private GameObject _achievementPopup;
	private bool _isGameOverStarted;
	/// <summary>
	/// Created the first time a retry is offered, then kept. Once it exists, a solo loss goes
	/// straight to the end dialog if it reports no relaunch type left.
	/// </summary>
	private RelaunchHandler _relaunchHandler;

	public long Coins
	{
		// Coins is stored as a string run through Of. A null or empty value reads as 0.
		get { return string.IsNullOrEmpty(_coins) ? 0 : int.Parse(_coins.Of()); }
		set { _coins = value.ToString().Of(); }
	}

	public float Score
	{
		get { return _score; }
		set { _score = value; }
	}

	public bool GameStarted { get; private set; }

	private void Awake()
	{
		if(Instance != null)
		{
			Destroy(gameObject);
			return;
		}

		Instance = this;
	}

	protected void Start()
	{
		if(GameHandler.Instance != null)
		{
			// Energy is charged once per scene start, before the intro, and only when a
			// GameHandler exists.
			GameHandler.Instance.PetDataController.Energy -= PetSettingsHandler.Instance.PetSettings.MiniGameDefaultEnergyCount;
			GameHandler.Instance.CurrentMiniGameHandler = this;
			GameHandler.Instance.OnMiniGameContext(true);
		}

		_specificMiniGameHandler = SpecificMiniGameHandler.GetComponent<IMiniGameHandler>();

		GameObject levelSplash = Instantiate(LevelSplashPrefab);
		RectTransform tRectTransform = levelSplash.GetComponent<RectTransform>();
		Vector2 pos = tRectTransform.anchoredPosition;
		tRectTransform.SetParent(MainCanvas.transform, false);
		tRectTransform.anchoredPosition = pos;
		_levelText = levelSplash.GetComponent<Text>();

		PlayAchievementsIntro();
	}

	private void OnDestroy()
	{
	}

	/// <summary>
	/// Without GameHandler, a tap starts level 0. Solo play shows three goals that leave on tap.
	/// Versus play, and solo play with fewer goals, shows only the tap prompt.
	/// </summary>
	private void PlayAchievementsIntro()
	{
		// Needs a BWEffect on the main camera. It stays on during the goal intro and turns off
		// when the goals leave or the tap prompt appears.
		BWEffect effect = Camera.main.gameObject.GetComponent<BWEffect>();
		effect.Activate(true);
		if(GameHandler.Instance == null)
		{
			ShowTapPrompt(effect, 0);

			return;
		}

		if(GameHandler.Instance.MiniGameVersusInfo == null)
		{
			AudioManager.Play("event:/GUI/GUI_LevelStartIn");
			int miniGameId = GameHandler.Instance.CurrentMiniGameId;
			MiniGameView miniGame = MiniGameLibrary.Instance.GetMiniGameView(miniGameId);

			// Sorted by reward value, highest first, so the three goals shown are the most
			// rewarding ones.
			List<int> achievements = miniGame.Save.CurrentAchievements
				.OrderByDescending(element => AchievementManager.Instance.GetAchievementData(element).RewardValue)
				.ToList();

			// Three goals are needed. With two or fewer, no goal is shown and a tap starts the level.
			if(achievements.Count <= 2)
			{
				ShowTapPrompt(effect, GameHandler.Instance.MiniGameLevel);
				return;
			}

			RectTransform rect1 = SpawnAchievement(0, achievements[0]);
			RectTransform rect2 = SpawnAchievement(1, achievements[1]);
			RectTransform rect3 = SpawnAchievement(2, achievements[2]);

			AchievementPopups.Add(rect1);
			AchievementPopups.Add(rect2);
			AchievementPopups.Add(rect3);

			OnTap = () =>
			{
				AudioManager.Play("event:/GUI/GUI_LevelStartOut");
				// Stops the entry tweens, which may still be running after an early tap, before
				// the exit tweens start.
				rect1.DOKill();
				rect2.DOKill();
				rect3.DOKill();

				RectTransform mainCanvas = rect1.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
				float height = mainCanvas.rect.height;

				// Goals leave upward at 0, 0.25 and 0.5 seconds, each over 0.5 seconds, so the
				// whole sequence lasts 1 second. The effect turns off halfway through, and the
				// level starts when the sequence completes.
				Sequence sequence = DOTween.Sequence()
					.Append(rect1.DOAnchorPosY(height / 2f, 0.5f).SetEase(Ease.InElastic, 1f, 0.6f))
					.Insert(0.25f, rect2.DOAnchorPosY(height / 2f, 0.5f).SetEase(Ease.InElastic, 1f, 0.6f))
					.Insert(0.5f, rect3.DOAnchorPosY(height / 2f, 0.5f).SetEase(Ease.InElastic, 1f, 0.6f));
				sequence.InsertCallback(0.5f, () => { effect.Activate(false); });
				sequence.OnComplete(() => { StartGame(GameHandler.Instance.MiniGameLevel); });
				sequence.Play();
			};
		}
		else
		{
			ShowTapPrompt(effect, GameHandler.Instance.MiniGameLevel);
		}
	}

	private RectTransform SpawnAchievement(int index, int achievementId)
	{
		AchievementView achievementView = Instantiate(MiniGameLibrary.Instance.AchievementPrefab);
		achievementView.GetComponent<Animator>().enabled = false;
		achievementView.GetComponent<AchievementView>().Init(achievementId, (int) AchievementManager.Instance.GetAchievementData(achievementId).AchievementDifficulty);
		achievementView.GetComponent<AchievementView>().ProgressionText.gameObject.SetActive(true);
		RectTransform rectTransform = achievementView.gameObject.GetComponent<RectTransform>();

		RectTransform mainCanvas = MainCanvas.GetComponent<RectTransform>();
		float height = mainCanvas.rect.height;
		rectTransform.SetParent(mainCanvas, false);
		rectTransform.anchoredPosition = new Vector2(0, height / 2);

		// Index 0, 1 and 2 land at Y -200, 0 and 200 after delays of 0.25, 0.5 and 0.75 seconds.
		// The goals arrive one by one, and the first lands lowest.
		rectTransform.DOAnchorPosY((index - 1) * 200f, 1f).SetEase(Ease.OutElastic, 1f, 0.6f).SetDelay((index+1)*0.25f);

		return rectTransform;
	}

	private void Update()
	{
		if(MenkoiUtils.IsTapping())
		{
			if(OnTap != null)
			{
				OnTap();
				OnTap = null;
			}
		}
	}

	/// <summary>
	/// After this runs, the back button asks whether to quit.
	/// </summary>
	protected void StartGame(int level)
	{
		Level = level;
		Debug.Log("StargAme: " + level);
		GameStarted = true;
		_specificMiniGameHandler.StartGame(level);

		if(GameHandler.Instance != null && GameHandler.Instance.MiniGameVersusInfo == null)
		{
			StartCoroutine(DisplayLevelText());
		}

		if(GlobalInputManager.Instance != null)
		{
			GlobalInputManager.Instance.OnBack(QuitAction);
		}
	}

	public IEnumerator DisplayLevelText()
	{
		// Level is zero-based, so level 0 looks up the LEVEL_1 translation.
		int level = Level + 1;
		_levelText.text = TranslationBase.Instance.GetTranslationFor("LEVEL_" + level);
		// Fades in over 1 second and out over 1 second, then destroys the splash and plays the
		// launch sound.
		_levelText.DOFade(1f, 1f);
		yield return new WaitForSeconds(1f);
		_levelText.DOFade(0f, 1f);
		yield return new WaitForSeconds(1f);
		Destroy(_levelText.gameObject);
		AudioManager.Play("event:/GUI/GUI_MiniGameLaunch");
	}

	/// <summary>
	/// Static so the No button can register this same action again, letting a later back press ask
	/// once more. Yes ends the current round as a loss.
	/// </summary>
	private static readonly Action QuitAction = () =>
	{
		UiMessageBoxController messageBox = MessageBox2.Instance.Create();
		messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("QUESTION_QUIT_APP");

		messageBox.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("YES"),
			() => { GameHandler.Instance.CurrentMiniGameHandler.OnGameOver(false); });
		messageBox.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("NO"),
			() => { GlobalInputManager.Instance.OnBack(QuitAction); });

		messageBox.ScrollIn();
	};

	public Action<Achievement> AchievementFeedback()
    {
        return a =>
        {
            int achievementIndex = AchievementManager.Instance.GetAchievementIndex(a);

            if (_achievementPopup == null)
            {
                RectTransform mainCanvasRect = MainCanvas.GetComponent<RectTransform>();
				_achievementPopup = Instantiate(MiniGameLibrary.Instance.AchievementPrefab).gameObject;
				float height = mainCanvasRect.rect.height;
				RectTransform rect = _achievementPopup.GetComponent<RectTransform>();
				rect.SetParent(mainCanvasRect, false);
				rect.anchoredPosition = new Vector2(0, height / 2);
            }
            else
            {
                _achievementPopup.SetActive(true);
            }

            AchievementView achievementView = _achievementPopup.GetComponent<AchievementView>();
            achievementView.Init(a.Id, (int) AchievementManager.Instance.GetAchievementData(a.Id).AchievementDifficulty);

            StartCoroutine(AchievementFeedbackCoroutine());
        };
    }

    IEnumerator AchievementFeedbackCoroutine()
    {
        RectTransform rectTransform = _achievementPopup.GetComponent<RectTransform>();
        AchievementView achievementView = _achievementPopup.GetComponent<AchievementView>();
        Image progressBar = achievementView.ProgressBar;
        AchievementData achievement = AchievementManager.Instance.GetAchievementData(achievementView.AchievementId);
        int savedAchievementValue = AchievementManager.Instance.GetSavedAchievementValue(achievementView.AchievementId);

        progressBar.fillAmount = savedAchievementValue / (float) achievement.MaxValue;

        NumberFormatInfo nfi = (NumberFormatInfo) CultureInfo.InvariantCulture.NumberFormat.Clone();
        nfi.NumberGroupSeparator = " ";
        achievementView.ProgressionText.text = savedAchievementValue.ToString(nfi) + " / " + achievement.MaxValue.ToString(nfi);

        float startY = rectTransform.anchoredPosition.y;

        // Moves the popup to one popup height below half the canvas height. startY is kept so the
        // popup can return there.
        rectTransform.DOAnchorPosY(
            MainCanvas.GetComponent<RectTransform>().rect.height / 2f - rectTransform.rect.height * 1f, 0.5f).SetEase(Ease.OutElastic, 1f, 0.6f);

        yield return new WaitForSeconds(0.5f);
        progressBar.DOFillAmount(1, 0.5f);
        float currentValue = savedAchievementValue;
        // The step is 10 to the power of (digits in the remaining gap minus one), plus one.
        // Example: saved 250 of 1000 leaves 750, which has three digits, so the step is 101. The
        // label then reads 351, 452 and so on up to 957, then 1000 on the eighth tick.
        int valueByTick = (int) Math.Pow(10, (achievement.MaxValue - savedAchievementValue).ToString().Length - 1) + 1;
        while (currentValue < achievement.MaxValue)
        {
            currentValue = Math.Min(achievement.MaxValue, currentValue + valueByTick);
            achievementView.ProgressionText.text = (int) currentValue + " / " + achievement.MaxValue.ToString(nfi);
            yield return new WaitForSeconds(0.01f);
        }

        // Holds for 3 seconds, then slides back to startY and hides the popup so the next call can
        // reuse it.
        yield return new WaitForSeconds(3);
        rectTransform.DOAnchorPosY(startY,1f).SetEase(Ease.OutElastic, 1f, 0.6f).OnComplete(() => { _achievementPopup.SetActive(false); });
    }

    public bool IsGameOver()
    {
        return _specificMiniGameHandler.IsGameOver();
    }

    /// <summary>
    /// Only the first call per round acts. It restores the system sleep timeout and runs the end
    /// sequence as a coroutine.
    /// </summary>
    public void OnGameOver(bool win)
    {
        if(_isGameOverStarted)
        {
            return;
        }
        _isGameOverStarted = true;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		StartCoroutine(OnGameOverInternal(win));
    }

    public IEnumerator OnGameOverInternal(bool win)
    {
	    // Waits for the specific handler's own end coroutine before choosing between the end
	    // dialog and a retry.
	    yield return StartCoroutine(_specificMiniGameHandler.OnGameOver(win));
        // && binds tighter than ||. Without a GameHandler the end shows at once, as in versus. The
        // first solo loss always offers a retry because _relaunchHandler is still null.
        if(GameHandler.Instance == null || GameHandler.Instance.MiniGameVersusInfo != null || win || _relaunchHandler != null && !_relaunchHandler.HasAvailableRelaunchType())
        {
            DisplayEndUi(win);
        }
        else
        {
			ShowRetry();
        }
    }

    private void DisplayEndUi(bool win)
    {
	    _specificMiniGameHandler.Clean();

		UnityEngine.Object loadedObject = Resources.Load("Prefabs/MiniGameEndDialog");
		MiniGameEndDialogController dialog = ((GameObject)Instantiate(loadedObject)).GetComponent<MiniGameEndDialogController>();
		dialog.Win = win;
		dialog.Coins = Coins;
		dialog.Score = (long) _score;
		// Versus results (and rounds without a GameHandler) use the fixed VersusCompletionFactor
		// instead of LevelCompletion.
		dialog.LevelCompletion = GameHandler.Instance == null || GameHandler.Instance.MiniGameVersusInfo != null ? VersusCompletionFactor : LevelCompletion;
    }

    private void ShowRetry()
    {
        if(_relaunchHandler == null)
        {
            GameObject relaunch = Instantiate(RelaunchPrefab);
            _relaunchHandler = relaunch.GetComponent<RelaunchHandler>();
	        // Both restart callbacks restart the round. The last callback gives up and shows the
	        // end dialog as a loss. The cost comes from the pet settings.
	        _relaunchHandler.InitWith(TranslationBase.Instance.GetTranslationFor("RelaunchMinigame"), PetSettingsHandler.Instance.PetSettings.MiniGameContinueGemCost, 
				() => RestartGame(), () => RestartGame(),
		        () =>
		        {
					DisplayEndUi(false);
		        }, 0);
        }

        _relaunchHandler.ScrollIn();
	    _relaunchHandler.SetQuitSprite();
    }

	/// <summary>
	/// Turns the effect off and shows the tap prompt; the tap removes it and starts the level.
	/// </summary>
	private void ShowTapPrompt(BWEffect effect, int level)
	{
		effect.Activate(false);
		GameObject tapGO =
			(Instantiate(Resources.Load("MiniGames/TapToPass"), MainCanvas.transform) as GameObject);
		OnTap = () =>
		{
			Destroy(tapGO);
			StartGame(level);
		};
	}

	/// <summary>
	/// Clears the game-over guard and shows the tap prompt. The tap calls Restart on the specific
	/// handler rather than StartGame, so Level, GameStarted and the level text stay as they were.
	/// </summary>
	private void RestartGame()
	{
		_isGameOverStarted = false;
		GameObject tapGO =
			(Instantiate(Resources.Load("MiniGames/TapToPass"), MainCanvas.transform) as GameObject);
		OnTap = () =>
		{
			Destroy(tapGO);
			_specificMiniGameHandler.Restart();
		};
	}
}
