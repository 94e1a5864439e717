/*
 * Shows the end-of-round results screen for a mini game and applies the round's outcome to saved
 * data. Start runs once: it records a best score, derives the pet stat changes from
 * LevelCompletion, credits solo rewards or sends a versus request or result, rotates completed
 * achievements, saves, and then starts PlayFeedbacks. PlayFeedbacks chains the cup, score, stat,
 * achievement, gold and gift animations, each waiting for the previous one, and at the end fades
 * in the share and close controls. Update turns screen taps into flags that the animation loops
 * read to jump to their end state. The pet stat changes are handed to GameHandler as an enumerator
 * that runs later in the main scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelnerix.OMG.Audio;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using DG.Tweening;
using FMOD.Studio;
using IO.Swagger.Client;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameEndDialogController : MonoBehaviour
{
    #region Public Fields

    public UiMoneyController UiMoneyController;
    public Canvas ChildCanvas;

    [Header("Score and Kamas")]
    public Text ScoreText;

    public Text BestScoreText;
    public Text KamasGainText;
    public CanvasGroup MiniGameScoreFeedback;

    public RectTransform ScoreAndCupPanel;
    public PetAnimationHandler PetAnim;

    public GameObject KamaChestPanel;
    public CanvasGroup GiftCanvasGroup;
    public CanvasGroup ShareCanvas;
    public Button ShareButton;
    public CanvasGroup CloseCanvas;
    public Button CloseButton;

    public Image ChestImage;
    public Image GiftImage;
    public Image KamasPurseImage;
    public Image GemsImage;
    public Image TokenImage;

    [Header("Characs")]
    public GameObject CharacsPanel;

    public CanvasGroup HappinessCanvasGroup;
    public CanvasGroup EnergyCanvasGroup;
    public CanvasGroup CaloriesCanvasGroup;

    public Text TextHapiness;
    public Text TextEnergy;
    public Text TextWeight;

    [Header("Achievements")]
    public RectTransform AchievementsPanel;

    public AchievementView AchievementView1;
    public AchievementView AchievementView2;
    public AchievementView AchievementView3;
    public Image BgImage;

    [Header("Cup")]
    public RectTransform VictoryPanel;

    public RectTransform DefeatPanel;
    public Image CupBgImage;
    public Sprite GemMoneySprite;
    public Sprite KamaMoneySprite;
    public Sprite ChestOpenSprite;
    /// <summary>
    /// Coins, Score, LevelCompletion and Win are read in Start, so they have to be assigned before
    /// the component's first frame.
    /// </summary>
    [HideInInspector] public long Coins;
    [HideInInspector] public long Score;
    [HideInInspector] public float LevelCompletion;
    /// <summary>
    /// Width the score is zero-padded to; for example a Score of 1234 is shown as 00001234.
    /// </summary>
    private const int MaxDigits = 8;
    #endregion Public Fields

    private int _currentLevel;
    /// <summary>
    /// Gold from achievements that were completed and replaced, added to Coins in the gain text and
    /// in the chest payout.
    /// </summary>
    private long _achievementCoins;
    [HideInInspector] public bool Win;

    /// <summary>
    /// Stat changes derived in Start from LevelCompletion, shown by InitFeedbacks and applied by
    /// UpdatePetCharacs.
    /// </summary>
    private int _happinessCount;
    private int _energyCount;
    private int _weightCount;
    private int _dirtinessCount;

    public Action OnTap;
    /// <summary>
    /// Handlers for the next tap: Update invokes them once and then clears them, and several
    /// coroutines also clear them to drop handlers from earlier steps.
    /// </summary>
    private event Action _onTap = delegate { };

    /// <summary>
    /// Set on each tap and cleared by whichever loop reacts to it (the score count-up or an
    /// achievement counter), so one tap ends at most one of those loops.
    /// </summary>
    private bool _tapping;
    private bool _bestScore;
    /// <summary>
    /// -1 means no countdown; a positive value is decreased each frame in Update until it arms a
    /// skip handler.
    /// </summary>
    private float _currentWaitDuration = -1;

    private Vector2 _achievementAnchoredPosition;

    /// <summary>
    /// Maps each current achievement id to the id that replaced it, or to -1 when it was not
    /// completed this round.
    /// </summary>
    private readonly Dictionary<int, int> _newAchievements = new Dictionary<int, int>();
    private RectTransform _cupPanel;

    /// <summary>
    /// Fireworks effect, enabled only after a win in PlayCupFeedback.
    /// </summary>
    [SerializeField] private GameObject feuArtifice;
    [SerializeField] private GameObject gainFX;
    [SerializeField] private GameObject lossFX;

    [Header("FX")]
    [SerializeField] private ParticleSystem kamaFX;
    [SerializeField] private ParticleSystem gemFX;
    /// <summary>
    /// Sound handles kept so the close button can stop them if they are still playing.
    /// </summary>
    private EventInstance _fireWorksSound;
    private EventInstance _coinsSound;

    /// <summary>
    /// Once any tap sets it, it stays set and shortens the later tweens and counters that check it.
    /// </summary>
    private bool _skipAnimation;

    /// <summary>
    /// Captured before InitSoloReward moves the level dates forward, so the gift check in
    /// PlayFeedbacks still knows whether the level-5 or level-10 bonus was available.
    /// </summary>
    private bool _canDoLevel5;
    private bool _canDoLevel10;

    #region Feedbacks

    private void Start()
    {
        ShareCanvas.alpha = 0;
        CloseCanvas.alpha = 0;
        // Stops the fireworks and coin loop sounds before returning to the main scene.
        CloseButton.onClick.AddListener(delegate
        {
            AudioManager audioManager = AudioManager.Get();

            if (_fireWorksSound != null)
                audioManager.StopSnapshot(_fireWorksSound);

            if (_coinsSound != null)
                audioManager.StopSnapshot(_coinsSound);

            SceneHandler.Load("Scenes/main");
        });

        ChildCanvas.sortingLayerName = "FrontUI";

       Debug.Log("Mini game end");

        PetDataController dataController = GameHandler.Instance.PetDataController;

        MiniGameId gameId = (MiniGameId) GameHandler.Instance.CurrentMiniGameId;
        MiniGameView miniGameView = MiniGameLibrary.Instance.GetMiniGameView((int) gameId);
        // Strictly greater, so equalling the previous best neither updates it nor shows the
        // best-score badge.
        _bestScore = Score > miniGameView.Save.BestScore;

        if (_bestScore)
        {
            miniGameView.Save.BestScore = Score;
        }

        _currentLevel = miniGameView.Save.Level;

        // Each stat count truncates max × completion; for example a max of 20 at 0.74 completion
        // gives 14 (14.8 truncated), and at 1.0 gives 20.
        _happinessCount = (int) (PetSettingsHandler.Instance.PetSettings.MiniGameHappinessMaxCount * LevelCompletion);
        _energyCount = (int) (PetSettingsHandler.Instance.PetSettings.MiniGameEnergyMaxCount * LevelCompletion);
        _weightCount = (int) (PetSettingsHandler.Instance.PetSettings.MiniGameCaloriesMaxCount * LevelCompletion);
        _dirtinessCount = (int) (PetSettingsHandler.Instance.PetSettings.DIRTINESS_WITH_PLAY 
                                * LevelCompletion 
                                * dataController.CurrentLocalEvolution.PlayDirtinessFactor);

        // Runs before InitSoloReward credits gold and gems, so the money texts show the old totals
        // and the later animations count up to the new ones; for example Gold 500 with 30 Coins
        // and 20 achievement gold displays 500 and rises to 550.
        InitFeedbacks();

        _canDoLevel5 = miniGameView.Save.CanDoLevel5();
        _canDoLevel10 = miniGameView.Save.CanDoLevel10();

        MiniGameVersusInfo versusInfo = GameHandler.Instance.MiniGameVersusInfo;
        // A null versus info is a solo round with rewards; a requested account means this round
        // starts a challenge; a request to beat means this round answers one. Versus info with
        // neither set sends nothing.
        if (versusInfo == null)
        {
            InitSoloReward(miniGameView);
        }
        else if (versusInfo.RequestedAccount != null)
            SendVersusRequest(miniGameView, versusInfo.RequestedAccount);
        else if (versusInfo.RequestToBeat != null)
            SendVersusResult(versusInfo.RequestToBeat);

        // Creating the enumerator runs none of its body; it captures Win now, and its steps run
        // only when something iterates ActionAtStart.
        GameHandler.Instance.ActionAtStart = PlayMainSceneFeedbacks(Win);

        if (versusInfo == null)
        {
            // Iterating a fixed copy keeps the loop independent of changes
            // PickAndSetNewAchievement may make to the saved list.
            int[] currentAchievements = new int[3];
            miniGameView.Save.CurrentAchievements.CopyTo(currentAchievements);
            foreach (int achievementId in currentAchievements)
            {
                Achievement achievement = AchievementManager.Instance.GetActiveAchievement(achievementId);
                if (achievement == null)
                {
                    Debug.LogError("Achievement not active detected = " + achievementId);
                    continue;
                }
            
                // Every active achievement gets an entry, with -1 meaning it is kept; only
                // completed ones are reset, deactivated and mapped to a freshly picked
                // replacement.
                _newAchievements.Add(achievementId, -1);
            
                if (!achievement.IsComplete()) continue;

                AchievementManager.Instance.ResetAchievement(achievementId);
                AchievementManager.Instance.DisactivateAchievement(achievementId);
                int newAchievementId = miniGameView.PickAndSetNewAchievement(achievementId);
                _newAchievements[achievementId] = newAchievementId;
            }
        }
        else
        {
            // Versus rounds skip achievement rotation and only count one versus played.
            AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.Versus, 1);
        }

        Debug.Log("Achievements cunt = " + _newAchievements.Count);
        
        // Saves after the rewards and the achievement rotation, so both are in the stored data.
        User.Instance.SaveMiniGames();
        SaveManager.Instance.SavePet();

        if (versusInfo == null)
            SendSoloEvent();

        StartCoroutine(PlayFeedbacks());
    }

    /// <summary>
    /// Analytics record of the solo round; Score and Coins are narrowed to int, and BonusCount is
    /// sent as -1.
    /// </summary>
    private void SendSoloEvent()
    {
        DataAnalyzeManager.Instance.Send(new MiniGameEnd
        {
            Game = GameHandler.Instance.CurrentMiniGameId,
            Level = _currentLevel,
            Completion = LevelCompletion,
            Score = (int)Score,
            Kamas = (int)Coins,
            BonusCount = -1,
        });
    }
    
    private void SendVersusRequest(MiniGameView view, string accountTo)
    {  
        // Sends the challenge with this round's score and coins; on success it resolves the target
        // account's credential before logging the start event, and on failure it shows an error
        // box with the server error code.
        DofusPetsApi.Instance.VersusRequestCreate(accountTo, view.Id, Score, Coins)
            .OnSuccess(r =>
            {
                    Debug.Log("Versus request " + r.Uid + " sent to " + accountTo);
                
                    NetCache.Instance.Credential(r.AccountTo, credential=>
                    {
                        DataAnalyzeManager.Instance.Send(new VersusStart
                        {
                            Request = r.Uid,
                            Game = r.GameId ?? 0,
                            AccountTo = credential.Pelnerix ?? 0,
                        });
                    });
            })
            .OnError(e =>
            {
                Debug.LogWarning("Unable to send versus request : " + e.ErrorCode);
                UiMessageBoxController box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
                box.Message.text = TranslationBase.Instance.GetTranslationFor("VersusSentError") + " (" + e.ErrorCode + ")";
                box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
                box.ScrollIn();
            })
            .Call();
    }

    /// <summary>
    /// Posts this round's score as the answer to a received challenge and, on success, logs who
    /// won.
    /// </summary>
    private void SendVersusResult(Com.Pelnerix.Dofuspets.Swagger.Model.VersusRequest request)
    {
        DofusPetsApi.Instance.VersusResultCreate(request.Uid, Score, Coins)
            .OnSuccess(() =>
            {
                Debug.Log("Versus result created");
                NetCache.Instance.Credential(request.AccountFrom, credential =>
                {
                    // Same rule as PlayCupFeedback: the challenger's score must exist and be
                    // strictly beaten, so a tie counts as a loss.
                    bool win = request.Score != null && CommonMiniGameHandler.Instance.Score > request.Score;
                    long accountFrom = credential.Pelnerix ?? 0;
                    long accountTo = PelnerixAccount.Instance.Id();
                    long scoreFrom = request.Score ?? 0;
                    long scoreTo = Score;

                    // Orders winner and loser by the win flag; for example with 120 against a
                    // challenger's 90, this account is AccountWin with ScoreWin 120. The kama
                    // amounts are fixed values in the event.
                    DataAnalyzeManager.Instance.Send(new VersusResultEvent
                    {
                        Request = request.Uid,
                        Game = request.GameId ?? 0,
                        
                        AccountWin = win ? accountTo : accountFrom,
                        AccountLose = win ? accountFrom : accountTo,
                        ScoreWin = win ? scoreTo : scoreFrom,
                        ScoreLose = win ? scoreFrom : scoreTo,
                        
                        KamaWin = 100,
                        KamaLose = 25,
                    });
                });

                // The answered request is dropped from the local list only after the server
                // accepted the result; on error it stays.
                VersusRequestManager.Instance.Requests().Remove(request);
            })
            .OnError(e =>
            {
                Debug.LogWarning("Unable to send versus result : " + e.ErrorCode);
                UiMessageBoxController box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
                box.Message.text = TranslationBase.Instance.GetTranslationFor("VersusResultSentError") + " (" + e.ErrorCode + ")";
                box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
                box.ScrollIn();
            })
            .Call();
    }

    /// <summary>
    /// Credits solo rewards straight to User: a level-up on a win at the current level, a bonus on
    /// reaching the middle or last level while it is available, plus the round's coins and the
    /// reward of every completed achievement.
    /// </summary>
    private void InitSoloReward(MiniGameView miniGameView)
    {
        MiniGameSave miniGameSave = miniGameView.Save;
        
        // Some levels checks
        if (Win && GameHandler.Instance.MiniGameLevel == _currentLevel)
        {
            // Only advances when the played level is the saved level, so replaying an earlier
            // level does not move progress.
            miniGameSave.Level++;

            // With MaxMiniGameLevels 10, winning level index 4 reaches 5 = 10/2; with 9, integer
            // division gives 4, so level index 3 qualifies.
            if (GameHandler.Instance.MiniGameLevel + 1 == PetSettingsHandler.Instance.PetSettings.MaxMiniGameLevels / 2)
            {
                AchievementManager.Instance.SetAchievementValue(AchievementEvent.MiniGameLevel5, 1);
                AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.MiniGameLevel5Distinct,
                    miniGameView.Id);

                if (_canDoLevel5)
                {
                    // Bonus availability is pushed one day ahead, and the bonus is 100 gold and
                    // one token.
                    miniGameSave.Level5Date = DateTime.Now.AddDays(1);
                    User.Instance.Gold    += 100;
                    User.Instance.Tokens += 1;
                }
            }
            else if (GameHandler.Instance.MiniGameLevel + 1 == PetSettingsHandler.Instance.PetSettings.MaxMiniGameLevels)
            {
                AchievementManager.Instance.SetAchievementValue(AchievementEvent.MiniGameLevel10, 1);
                AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.MiniGameLevel10Distinct,
                    miniGameView.Id);

                // Winning the last level wraps progress back to level 0.
                miniGameSave.Level = 0;

                if (_canDoLevel10)
                {
                    miniGameSave.Level10Date = DateTime.Now.AddDays(1);
                    User.Instance.Gems += 5;
                    User.Instance.Tokens += 1;
                }
            }
        }

        // Calculate achievement reward and log achievements
        int achivGold = 0;
        // Runs before Start rotates completed achievements, so CurrentAchievements still holds the
        // ones finished this round.
        miniGameSave.CurrentAchievements.ForEach(id =>
        {
            Achievement ach = AchievementManager.Instance.GetAchievement(id);
            
            if (ach.IsComplete())
            {
                achivGold += (int) ach.RewardValue;
            }

            DataAnalyzeManager.Instance.Send(new MiniGameAchievement
            {
                Game = GameHandler.Instance.CurrentMiniGameId,
                Achievement = ach.Id,
                Completion = (float)ach.Value / ach.MaxValue,
            });
        });

        // Coins is narrowed to int before being added with the achievement gold.
        User.Instance.Gold += (int) Coins + achivGold;
    }

    /// <summary>
    /// Each step is started and awaited in turn; achievements are skipped in versus, and the gift
    /// only plays for a solo win that reached a level bonus that was still available.
    /// </summary>
    private IEnumerator PlayFeedbacks()
    {
        yield return StartCoroutine(PlayCupFeedback());
        yield return StartCoroutine(PlayKamasAndScoreFeedbacks());
        yield return StartCoroutine(PlayCharacFeedbacks());
        if (GameHandler.Instance.MiniGameVersusInfo == null)
            yield return StartCoroutine(PlayAchievementsFeedbacks());
        yield return StartCoroutine(PlayKamasFeedbacks());

        if (Win 
            && GameHandler.Instance.MiniGameVersusInfo == null)
        {
            MiniGameId miniGameId = (MiniGameId) GameHandler.Instance.CurrentMiniGameId;
            MiniGameView miniGameView = MiniGameLibrary.Instance.GetMiniGameView((int) miniGameId);
            
            bool level10 = GameHandler.Instance.MiniGameLevel + 1 == PetSettingsHandler.Instance.PetSettings.MaxMiniGameLevels;
            // The Save.Level check confirms InitSoloReward advanced to the middle level, meaning
            // the played level was the saved one; the last-level case has no such check because
            // its saved level was reset to 0.
            bool level5 = GameHandler.Instance.MiniGameLevel + 1 == PetSettingsHandler.Instance.PetSettings.MaxMiniGameLevels / 2
                          && miniGameView.Save.Level == PetSettingsHandler.Instance.PetSettings.MaxMiniGameLevels / 2;

            Debug.Log(miniGameView.Save.Level + " : " + GameHandler.Instance.MiniGameLevel);
            
            if ((level10 && _canDoLevel10) ||
                (level5 && _canDoLevel5))
            {
                
                yield return StartCoroutine(PlayGiftFeedbacks());
            }
        }

        ShareCanvas.DOFade(1, 0.25f);
        CloseCanvas.DOFade(1, 0.25f);
    }

    private void OnDestroy()
    {
        // Clears the achievement manager's history when the dialog is destroyed.
        AchievementManager.Instance.ClearHistory();
    }

    /// <summary>
    /// Puts every animated element in its starting state: hidden groups, a zeroed gain text, money
    /// texts at the pre-reward totals, an invisible pet and the achievements panel placed at y -30.
    /// </summary>
    private void InitFeedbacks()
    {
        // No chest in versus
        if (GameHandler.Instance.MiniGameVersusInfo != null)
        {
            KamaChestPanel.SetActive(false);
        }
        
        KamasGainText.text = 0 + " K";

        UiMoneyController.GemsText.text = User.Instance.Gems.ToString();
        UiMoneyController.KamaText.text = User.Instance.Gold.ToString();

        UiMoneyController.GetComponent<CanvasGroup>().alpha = 0;
        GiftCanvasGroup.alpha = 0;
        HappinessCanvasGroup.alpha = 0;
        EnergyCanvasGroup.alpha = 0;
        CaloriesCanvasGroup.alpha = 0;
        MiniGameScoreFeedback.alpha = 0;
        BgImage.color = new Color(1,1,1,0);

        var defaultEnergyCount = PetSettingsHandler.Instance.PetSettings.MiniGameDefaultEnergyCount;
        TextHapiness.text = "+" + _happinessCount;
        // The shown energy loss includes the default energy count on top of the derived
        // _energyCount.
        TextEnergy.text = "-" + (_energyCount + defaultEnergyCount);
        TextWeight.text = "-" + _weightCount;

        PetAnim.Enabled = true;
        PetAnim.UpdateStaticAnim();
        PetAnim.ResetStaticAnim();
        PetAnim.SetAlpha(0);

        // A top pivot with y -30 is the starting place; PlayAchievementsFeedbacks switches to a
        // bottom pivot and springs the panel to y 10.
        AchievementsPanel.SetPivot(new Vector2(0.5f, 1.0f));
        _achievementAnchoredPosition = AchievementsPanel.anchoredPosition;
        AchievementsPanel.anchoredPosition = new Vector2(_achievementAnchoredPosition.x, -30);
    }

    /// <summary>
    /// Picks the victory or defeat cup and jingle, shows it for 2.5 s, then moves it to y 250 and
    /// scales it to 1; fireworks and their sound start only on a win.
    /// </summary>
    private IEnumerator PlayCupFeedback()
    {
        // Stop MA music
        StartCoroutine(AudioManager.Get().NotifyStateEnter("Stop"));
        
        MiniGameVersusInfo versus = GameHandler.Instance.MiniGameVersusInfo;
        Com.Pelnerix.Dofuspets.Swagger.Model.VersusRequest request = versus?.RequestToBeat;
        // Solo rounds and rounds that start a challenge use Win; when answering a challenge the
        // win needs a strictly higher score than the challenger's, and a missing challenger score
        // counts as a loss.
        bool win =
            versus == null || request == null ? 
            Win : 
            request.Score != null && CommonMiniGameHandler.Instance.Score > request.Score;

        
        if (win)
        {
            AudioManager.Play("event:/MUS/Jingle_Win");
            _cupPanel = VictoryPanel;
        }
        else
        {
            AudioManager.Play("event:/MUS/Jingle_Loose");
            _cupPanel = DefeatPanel;
        }
        
        _cupPanel.gameObject.SetActive(true);

        // Fixed wait that taps do not shorten.
        yield return new WaitForSeconds(2.5f);

        float tweenDuration = _skipAnimation ? 0.01f : .5f;
        _cupPanel.DOAnchorPos(new Vector2(0, 250), tweenDuration);
        _cupPanel.DOScale(1.0f, tweenDuration);

        yield return new WaitForSeconds(tweenDuration);
        
        if (!win) yield break;
        
        feuArtifice.SetActive(true);
        _fireWorksSound = AudioManager.Play("event:/GUI/GUI_Fireworks");
    }

    /// <summary>
    /// Fades in the pet, score and money, counts the score (and in solo, the gold) up from 0,
    /// flashes the best-score badge, then shifts the score and cup panels up by 25.
    /// </summary>
    private IEnumerator PlayKamasAndScoreFeedbacks()
    {
        DOTween.To(() => PetAnim.GetAlpha(), a => PetAnim.SetAlpha(a), 1, 0.5f);

        float tweenDuration = _skipAnimation ? 0.01f : .5f;
        MiniGameScoreFeedback.DOFade(1, tweenDuration);
        BgImage.DOFade(1, tweenDuration);
        CupBgImage.DOFade(0, tweenDuration);
        CupBgImage.raycastTarget = false;
        UiMoneyController.GetComponent<CanvasGroup>().DOFade(1, tweenDuration + 0.25f);

        // The count-up lasts half a second per digit; for example a score of 4567 (4 digits)
        // counts for 2 s.
        var duration = Score.ToString().Length / 2f;
        var timer = 0f;
        while (timer < duration)
        {
            // A tap ends the count at once with the final score and consumes the tap.
            if (_tapping || _skipAnimation)
            {
                ScoreText.text = new string('0', MaxDigits - Score.ToString().Length) + Score;
                _tapping = false;
                break;
            }
 
            var progress = timer / duration;
            var baseText = ((int) Mathf.Lerp(0, Score, progress)).ToString();
            ScoreText.text = new string('0', MaxDigits - baseText.Length) + baseText;

            if(GameHandler.Instance.MiniGameVersusInfo == null)
            {
                KamasGainText.text = ((int)Mathf.Lerp(0, Coins, progress)).ToString() + " K";
            }
            
            yield return null;
            // Time is added after the yield, so the first frame shows 0.
            timer += Time.deltaTime;
        }
        ScoreText.text = new string('0', MaxDigits - Score.ToString().Length) + Score;

        if(GameHandler.Instance.MiniGameVersusInfo == null)
        {
            KamasGainText.text = Coins + " K";
        }
        
        if (_bestScore)
        {
            BestScoreText.gameObject.SetActive(true);
            BestScoreText.transform.DOPunchScale(Vector3.one * 0.1f, 0.5f);

            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(0.1f);
        var scorePanel = MiniGameScoreFeedback.GetComponent<RectTransform>();
        scorePanel.DOScale(1f, tweenDuration);
        scorePanel.DOAnchorPos(new Vector2(0, scorePanel.anchoredPosition.y + 25f), tweenDuration);
        
        _cupPanel.DOScale(0.9f, 0.5f);
        _cupPanel.DOAnchorPos(new Vector2(0, _cupPanel.anchoredPosition.y + 25f), tweenDuration);

        yield return new WaitForSeconds(tweenDuration + 0.1f);
    }

    /// <summary>
    /// Reveals happiness, energy and calories one after another, each with a gain or loss effect
    /// and a sound, then moves the stats panel to y -75.
    /// </summary>
    private IEnumerator PlayCharacFeedbacks()
    {
        // Drops any tap handlers left from earlier steps; a tap still sets _skipAnimation in
        // Update.
        _onTap = null;

        float tweenDuration = _skipAnimation ? 0.01f : .5f;
        HappinessCanvasGroup.DOFade(1, tweenDuration);
        var t = HappinessCanvasGroup.transform;  
        Instantiate(gainFX, t.position, Quaternion.identity, t) ;
        AudioManager.Play("event:/GUI/GUI_BonusGen");
        yield return new WaitForSeconds(tweenDuration + 0.1f);

        EnergyCanvasGroup.DOFade(1, tweenDuration);
        t = EnergyCanvasGroup.transform;  
        Instantiate(lossFX, t.position, Quaternion.identity, t) ;
        AudioManager.Play("event:/GUI/GUI_BonusGen");
        yield return new WaitForSeconds(tweenDuration + 0.1f);

        CaloriesCanvasGroup.DOFade(1, tweenDuration);
        t = CaloriesCanvasGroup.transform;  
        Instantiate(lossFX, t.position, Quaternion.identity, t) ;
        AudioManager.Play("event:/GUI/GUI_BonusGen");
        yield return new WaitForSeconds(tweenDuration + 0.1f);

        var charPanel = CharacsPanel.GetComponent<RectTransform>();
        charPanel.DOScale(1f, tweenDuration);
        charPanel.DOAnchorPos(new Vector2(0, -75), tweenDuration);

        yield return new WaitForSeconds(tweenDuration + 0.1f);
    }

    private IEnumerator PlayAchievementsFeedbacks()
    {
        _onTap += () => _skipAnimation = true;

        var miniGameId = (MiniGameId) GameHandler.Instance.CurrentMiniGameId;
        var miniGameView = MiniGameLibrary.Instance.GetMiniGameView((int) miniGameId);

        // Sorted by descending reward, so AchievementView3 gets the highest reward and is played
        // last. With fewer than three entries the views without one are left as they are.
        var sortedAchievements = _newAchievements.Keys.ToList().OrderByDescending(element =>
                AchievementManager.Instance.GetAchievementData(element).RewardValue)
            .ToList();

        if (sortedAchievements.Count > 2)
            AchievementView1.Init(sortedAchievements[2],
                (int) AchievementManager.Instance.GetAchievementData(sortedAchievements[2]).AchievementDifficulty);
        if (sortedAchievements.Count > 1)
            AchievementView2.Init(sortedAchievements[1],
                (int) AchievementManager.Instance.GetAchievementData(sortedAchievements[1]).AchievementDifficulty);
        if (sortedAchievements.Count > 0)
            AchievementView3.Init(sortedAchievements[0],
                (int) AchievementManager.Instance.GetAchievementData(sortedAchievements[0]).AchievementDifficulty);

        // Switching the pivot to the bottom before the elastic tween changes which edge the y 10
        // target places.
        AchievementsPanel.SetPivot(new Vector2(0.5f, 0.0f));
        AchievementsPanel.DOAnchorPos(new Vector2(0, 10), 0.5f).SetEase(Ease.OutElastic, 1, 0.4f);

        yield return new WaitForSeconds(0.6f);

        // A view is animated only if the achievement manager still knows its id.
        int achievementId = AchievementView1.AchievementId;
        if (AchievementManager.Instance.GetAchievement(achievementId) != null)
        {
            yield return StartCoroutine(PlayOneAchievementFeedback(AchievementView1));
        }

        achievementId = AchievementView2.AchievementId;
        if (AchievementManager.Instance.GetAchievement(achievementId) != null)
        {
            yield return StartCoroutine(PlayOneAchievementFeedback(AchievementView2));
        }

        achievementId = AchievementView3.AchievementId;
        if (AchievementManager.Instance.GetAchievement(achievementId) != null)
        {
            yield return StartCoroutine(PlayOneAchievementFeedback(AchievementView3));
        }

        // Deactivation waits until all three views have finished.
        miniGameView.DisactivateAchievements();
    }

    /// <summary>
    /// Animates one view's bar and counter from the saved value to the current value, or to the
    /// maximum when the achievement was completed and replaced; after a completion it adds the
    /// reward to the gain text and swaps the view to the new achievement.
    /// </summary>
    private IEnumerator PlayOneAchievementFeedback(AchievementView achievementView)
    {
        int achievementId = achievementView.AchievementId;
        int newAchievementId = -1;
        if (_newAchievements[achievementId] != -1)
        {
            newAchievementId = _newAchievements[achievementId];
        }

        Achievement achievement = AchievementManager.Instance.GetAchievement(achievementId);
        
        
        int oldValue = AchievementManager.Instance.GetSavedAchievementValue(achievementId);
        // A completed achievement was already reset in Start, so its current Value no longer shows
        // the completion and MaxValue is used instead.
        int newValue = newAchievementId == -1 ? achievement.Value : achievement.MaxValue;

        int maxAchievementValue = achievement.MaxValue;
        int deltaValue = newValue - oldValue;

        // Duration scales with the progress gained, capped at 1 s (0.1 s when skipping); for
        // example old 2, new 5, max 10 gives 0.3 s, and the counter climbs toward 5 in 0.1 s
        // steps.
        float duration = Mathf.Min(_skipAnimation ? 0.1f : 1, 1f * deltaValue / maxAchievementValue);

        // No progress (or negative progress) returns before any reward text or view swap.
        if (!(duration > 0))
        {
            yield break;
        }

        achievementView.ProgressBar.DOFillAmount((float) newValue / maxAchievementValue, duration);

        float currentTime = 0f;
        while (currentTime < duration)
        {
            // A tap ends the counter loop; the bar tween still runs to its target.
            if (_tapping)
            {
                _tapping = false;
                break;
            }

            currentTime = Mathf.Clamp(currentTime + 0.1f, 0f, duration);

            float currentValue = oldValue + deltaValue * (currentTime / duration);
            achievementView.ProgressionText.text = (int) currentValue + " / " + maxAchievementValue;

            Debug.Log("PlayOneAchievementFeedback :" + currentValue);
            yield return new WaitForSeconds(0.1f);
        }

        // Adds to the display only; the gold itself was credited in InitSoloReward.
        if (newAchievementId > -1)
        {
            _achievementCoins += (int) achievement.RewardValue;
            KamasGainText.text = Coins + _achievementCoins + " K";
            KamasGainText.transform.DOPunchScale(Vector3.one * 0.2f, 0.3f);
            yield return new WaitForSeconds(0.25f);

            var canvasGroup = achievementView.GetComponent<CanvasGroup>();
            canvasGroup.DOFade(0, 0.25f);

            yield return new WaitForSeconds(0.25f);

            achievementView.Init(newAchievementId,
                (int) AchievementManager.Instance.GetAchievementData(newAchievementId)
                    .AchievementDifficulty);
            canvasGroup.DOFade(1, 0.25f);
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Opens the chest and counts the round and achievement gold into the kama counter when there
    /// is any; otherwise it only waits 0.2 s.
    /// </summary>
    private IEnumerator PlayKamasFeedbacks()
    {
        // The chest holds the round's gold and the achievements' (as KamasGainText shows it).
        if (Coins + _achievementCoins > 0)
        {
            ChestImage.sprite = ChestOpenSprite;
            yield return StartCoroutine(PlayTotalMoneyGain(UiMoneyController.KamaText, kamaFX, (int)(Coins + _achievementCoins)));
        }
        
        _onTap = null;
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Plays the coin loop, counts the money text up by gain in the background and emits at most
    /// 100 particles, one every 0.05 s, then stops the loop.
    /// </summary>
    private IEnumerator PlayTotalMoneyGain(Text toText, ParticleSystem emiter, int gain)
    {
        _coinsSound = AudioManager.Play("event:/GUI/GUI_CoinLoop");
        int newGain = Math.Min(100, gain);
        // The text step time is 3/newGain clamped to 0.02–1 s; for example gain 30 gives 0.1 s (3
        // s to count), while gain 250 uses 100 particles and 0.03 s per step, so its text takes
        // 7.5 s and keeps counting after the sound stops.
        float timing = Mathf.Min(1, Mathf.Max(0.02f, 3f / newGain));

        if (_skipAnimation)
        {
            timing = 0.01f;
        }

        StartCoroutine(PlayMoneyText(toText, gain, timing));

        WaitForSeconds wait = new WaitForSeconds(0.05f);
        for (int i = 0; i < newGain; i++)
        {
            emiter.Emit(1);
            yield return wait;
        }

        AudioManager.Get().StopSnapshot(_coinsSound);
    }

    private static IEnumerator PlayMoneyText(Text toText, int gain, float time)
    {
        // Counting reparses the text at each step, and the last line sets exactly previous + gain;
        // toText must hold a plain integer.
        int previous = int.Parse(toText.text);

        for (int i = 0; i < gain; i++)
        {
            toText.text = (int.Parse(toText.text) + 1).ToString();
            yield return new WaitForSeconds(time);
        }

        toText.text = (previous + gain).ToString();
    }

    /// <summary>
    /// Shows the gift, then a token and the level bonus: 5 gems after the last level, otherwise 100
    /// kamas, the same amounts InitSoloReward credited.
    /// </summary>
    private IEnumerator PlayGiftFeedbacks()
    {
        GiftCanvasGroup.DOFade(1, 0.2f).OnComplete(() =>
                                     {
                                         GiftImage.transform.DOPunchScale(Vector3.one * 0.1f, 0.15f);
                                     });

        _onTap = null;
        yield return new WaitForSeconds(0.5f);

        // _currentLevel is the saved level as read before the win advanced it.
        if (_currentLevel + 1 == PetSettingsHandler.Instance.PetSettings.MaxMiniGameLevels)
        {
            yield return StartCoroutine(PlayGiftTokenFeedback(TokenImage));
            yield return new WaitForSeconds(0.2f);

            yield return StartCoroutine(PlayGiftMoneyFeedback(GemsImage));
            yield return new WaitForSeconds(0.1f);
            yield return StartCoroutine(PlayTotalMoneyGain(UiMoneyController.GemsText, gemFX, 5));
            GemsImage.DOFade(0, 0.3f);
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            yield return StartCoroutine(PlayGiftTokenFeedback(TokenImage));
            yield return new WaitForSeconds(0.2f);

            yield return StartCoroutine(PlayGiftMoneyFeedback(KamasPurseImage));
            yield return new WaitForSeconds(0.1f);

            yield return StartCoroutine(PlayTotalMoneyGain(UiMoneyController.KamaText, kamaFX, 100));
            KamasPurseImage.DOFade(0, 0.3f);
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// Fades the image in while sliding it to y 150, punches it at 0.75 s and fades it out from 1.5
    /// s; the coroutine returns after 1.1 s, so the fade-out runs during the next step.
    /// </summary>
    private static IEnumerator PlayGiftTokenFeedback(Image image)
    {
        image.color = new Color(1, 1, 1, 0);
        image.gameObject.SetActive(true);

        DOTween.Sequence()
            .Insert(0, image.DOFade(1f, 0.5f))
            .Insert(0, image.rectTransform.DOAnchorPos(new Vector2(0, 150), 0.75f))
            .Insert(0.75f, image.transform.DOPunchScale(Vector3.one * 0.1f, 0.1f))
            .Insert(1.5f, image.DOFade(0f, 0.3f))
            .Play();

        yield return new WaitForSeconds(1.1f);
    }

    /// <summary>
    /// Same entrance as the token but without punch or fade-out; the caller fades it after the
    /// money count.
    /// </summary>
    private static IEnumerator PlayGiftMoneyFeedback(Image image)
    {
        image.color = new Color(1, 1, 1, 0);
        image.gameObject.SetActive(true);

        DOTween.Sequence()
            .Insert(0, image.DOFade(1f, 0.5f))
            .Insert(0, image.rectTransform.DOAnchorPos(new Vector2(0, 150), 0.75f))
            .Play();

        yield return new WaitForSeconds(1.1f);
    }

    /// <summary>
    /// Runs later from GameHandler.ActionAtStart: after 1 s it plays the pet's win animation,
    /// applies the stat changes, saves the account and clears the current mini game id, then may
    /// offer the rate prompt.
    /// </summary>
    private IEnumerator PlayMainSceneFeedbacks(bool win)
    {
        yield return new WaitForSeconds(1f);
        Pet pet = Pet.Instance;
        pet.PetAnimationHandler.PlayAnimOneShot(AnimationSequences.WinSequence);
        
        UpdatePetCharacs();
        SaveManager.Instance.SaveAccount();
        GameHandler.Instance.CurrentMiniGameId = -1;
        
        #region Rate App
        
        // The rate prompt is offered only after a win and only while the rate achievement exists
        // and is not finished.
        if (!win) yield break;

        Achievement rateAchievement = AchievementManager.Instance.GetAchievement(5040);
        if (rateAchievement == null || rateAchievement.IsFinished()) yield break;

        // "null" is stored when the player answered no and stops the prompt for good; an empty
        // value means never asked; any other value is the time of a "later" answer.
        string rateDate = PlayerPrefs.GetString("rateDate");
        if (rateDate.Equals("null")) yield break;
        
        if (!string.IsNullOrEmpty(rateDate))
        {
            // At least one whole day must pass since "later"; for example later at 10:00 and a win
            // at 09:00 the next day gives 0 days, so no prompt.
            if ((DateTime.Now - DateTime.Parse(rateDate)).Days <= 0)
            {
                yield break;
            }
        }
        
        yield return new WaitForSeconds(1);
        UiMessageBoxController box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        box.Message.text = TranslationBase.Instance.GetTranslationFor("RateApp");
        box.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("YES"),
            RateApp);
        // The later button stores the current time in a round-trip format that DateTime.Parse
        // above reads back.
        box.SetDefaultButton(UiMessageBoxController.Color.Orange, TranslationBase.Instance.GetTranslationFor("LATER"),
            () => PlayerPrefs.SetString("rateDate", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz")));
        box.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("NO"),
            () => PlayerPrefs.SetString("rateDate", "null"));
        box.ScrollIn();
        #endregion Rate App
    }

    /// <summary>
    /// Started on GameHandler rather than this component, so the delayed coroutine does not depend
    /// on this dialog staying alive.
    /// </summary>
    private static void RateApp()
    {
        GameHandler.Instance.StartCoroutine(RateDone());
    }

    /// <summary>
    /// Counts the rate achievement first, then waits 2 s before opening the store page.
    /// </summary>
    private static IEnumerator RateDone()
    {
        AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.RateApp, 1);
        yield return new WaitForSeconds(2);
        Application.OpenURL("market://details?id=com.pelnerix.dofuspets");
    }

    /// <summary>
    /// Applies the derived stat changes to the pet, then lets the desire manager check the game
    /// desire for this mini game.
    /// </summary>
    private void UpdatePetCharacs()
    {
        PetDataController dataController = GameHandler.Instance.PetDataController;

        dataController.Happiness += _happinessCount;
        dataController.Energy -= _energyCount;
        dataController.Weight -= _weightCount;
        dataController.Dirtiness += _dirtinessCount;

        if (dataController.Dirtiness > PetSettingsHandler.Instance.PetSettings.DIRTINESS_MIN_THRESHOLD)
        {
            // Tendency rises by the part of the new dirt above the threshold; for example with
            // threshold 50, dirtiness 40 plus 15 reaches 55, adding min(5, 15) = 5.
            dataController.DirtinessTendency += Mathf.Min(dataController.Dirtiness - PetSettingsHandler.Instance.PetSettings.DIRTINESS_MIN_THRESHOLD, _dirtinessCount);
        }

        PetDesireManager.Instance.CheckDesire(dataController, PetDesireManager.DesireType.Game,
            GameHandler.Instance.CurrentMiniGameId);
    }


    #endregion Feedbacks

    /// <summary>
    /// Runs the optional countdown, then turns a tap into _tapping and _skipAnimation and fires any
    /// pending tap handlers once.
    /// </summary>
    private void Update()
    {
        if (!Mathf.Approximately(_currentWaitDuration, -1))
        {
            // When the countdown ends, the next tap also enables skipping and clears the countdown
            // again.
            if (_currentWaitDuration <= 0)
            {
                _currentWaitDuration = -1;
                _onTap += () =>
                {
                    _currentWaitDuration = -1;
                    _skipAnimation = true;
                };
            }
            else
            {
                _currentWaitDuration -= Time.deltaTime;
            }
        }

        if (!MenkoiUtils.IsTapping())
        {
            return;
        }

        _tapping = true;
        _skipAnimation = true;
        // With no handlers registered, the tap still sets both flags.
        if (_onTap == null)
        {
            return;
        }

        _onTap.Invoke();
        _onTap = null;
    }
}
