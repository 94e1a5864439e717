/*
 * Runs a prize wheel screen: a spin spends a token, draws a weighted reward, grants and saves it
 * at once, and then animates the wheel and a chest or purse that the player taps open. Spin and
 * SpinInternal start SpinCoroutine, which picks a reward type from SpinWheelRewards by drop rate,
 * skipping types already won this session, while GenerateReward fills MoneyGainCount or
 * _rewardItems. After the wheel tween, OnSpinStop shows the reward panel, and Update routes taps
 * to OnTap, which opens the chest and then offers a relaunch or calls Reset. A relaunch calls
 * RevertReward and spins again without spending a token, and analytics for the kept reward go out
 * only on a full Reset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelnerix.OMG.Audio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class SpinWheel : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// SpinCoroutine picks one of these curves at random on each spin and uses it as the ease of
    /// the wheel rotation, so the list needs at least one entry.
    /// </summary>
    [SerializeField]
    public List<AnimationCurve> AnimationCurves = new List<AnimationCurve>();

	[SerializeField]
	public UiMoneyController UiMoneyController;
	
    [SerializeField]
    public Button GoButton;
    [SerializeField]
    public GameObject TokenGameObject;

    [SerializeField]
    public GameObject WheelGameObject;

    [SerializeField]
    public PolygonCollider2D NeedleCollider;

    [SerializeField]
    public Sprite KamasSprite;

    [SerializeField]
    public Sprite GemsSprite;

    [SerializeField]
    public Sprite FoodSprite;

    [SerializeField]
    public Sprite TreatmentsSprite;

    [SerializeField]
    public Sprite CustomSprite;

    [SerializeField]
    public Sprite DecorationSprite;

    [SerializeField]
    public GameObject RewardPanel;

    [SerializeField]
    public Image ChestImage;

    [SerializeField]
    public Sprite OpenChestTexture;

    [SerializeField]
    public Sprite CloseChestTexture;

    [SerializeField]
    public Sprite KamasPurse;

    [SerializeField]
    public Sprite GemsPurse;

    [SerializeField]
    public GameObject MoneyPanelGameObject;

    [SerializeField]
    public Text MoneyText;

    [SerializeField]
	public TranslatedText TapToPassText;

	[SerializeField]
    public Text TokenLabel;

    [SerializeField]
    public Image TokenImage;

    [SerializeField]
    public Sprite KamaSprite;

    [SerializeField]
    public Sprite GemSprite;

    [SerializeField]
    public GameObject SpinWheelRewardPrefab;

    [SerializeField]
    public GameObject SpinWheelRelaunchPrefab;

    [SerializeField]
    public Transform RewardsPanel;

    [SerializeField]
    public Button BackButton;

    [SerializeField]
    public CanvasGroup EcaGodCanvasGroup;

    [HeaderAttribute("Gift Root")]
    public GiftRoot Root;

	[SerializeField] public GameObjectPooler ObjectPooler;

	[SerializeField] public ParticleSystem spinButtonFX;
	[SerializeField] public ParticleSystem spinFX;
	[SerializeField] public ParticleSystem spinEndFX;

    /// <summary>
    /// Holds the reward objects instantiated by PrepareDisplayReward, one per item. The two item
    /// animations walk this list, and ClearRewardsView destroys and empties it.
    /// </summary>
    private List<GameObject> _rewardsGo = new List<GameObject>();

    private bool _spinning;

    private bool _finished;
    private float _previousZRot = float.MaxValue;
    private int _segmentCount;
    private float _total;
    private const float WaitDurationBase = 2f;
    /// <summary>
    /// A value of -1 means no countdown is running. OnSpinStop sets it to WaitDurationBase, and
    /// Update counts it down to show the tap-to-pass label.
    /// </summary>
    private float _currentWaitDuration = -1f;
    private Vector2 _tokenImageStartPos;
    /// <summary>
    /// Built once in Start with auto-kill off, so TokenSpent can restart the same sequence on every
    /// spin.
    /// </summary>
    private Sequence _tokenSpentSequence;
    private Tweener _shakeChestTween;
    private bool _chestOpenned;

	private SpinWheelReward _spinWheelReward;

	private string _moneyGainCount;

	/// <summary>
	/// The backing value is kept as a string and parsed back on each read. An empty or null backing
	/// value reads as 0, which is its state before any money reward.
	/// </summary>
	private int MoneyGainCount
	{
		get
		{
			return string.IsNullOrEmpty(_moneyGainCount) ? 0 : int.Parse(_moneyGainCount.Of());
		}
		set
		{
			_moneyGainCount = value.ToString().Of();
		}
	}

    private List<ItemInfo> _rewardItems;

    private RelaunchHandler _relaunchHandler;

    private Guid _wheelUid;

    private FMOD.Studio.EventInstance _kamasSound;

	#endregion

	#region Data

	/// <summary>
	/// List order is used as segment order: the index drawn in SpinCoroutine sets the wheel's final
	/// angle, which assumes 12 segments. Rates are relative weights, because the draw is scaled by
	/// their sum; the whole table sums to 0.94.
	/// </summary>
	private List<SpinWheelReward> SpinWheelRewards = new List<SpinWheelReward>
	{
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Gems,
			DropRate = 0.04f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Food,
			DropRate = 0.25f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Kamas,
			DropRate = 0.08f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Gems,
			DropRate = 0.04f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Treatment,
			DropRate = 0.17f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Kamas,
			DropRate = 0.08f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Gems,
			DropRate = 0.04f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Custom,
			DropRate = 0.02f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Kamas,
			DropRate = 0.08f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Gems,
			DropRate = 0.04f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Decoration,
			DropRate = 0.02f
		},
		new SpinWheelReward
		{
			RewardType = SpinWheelRewardType.Kamas,
			DropRate = 0.08f
		}
	};

	/// <summary>
	/// Reward types already won since the last full Reset. Every segment of such a type is left out
	/// of later draws, so each relaunch must land on a new type. Only Reset without relaunch clears
	/// the list.
	/// </summary>
	private List<SpinWheelRewardType> _previousTypes = new List<SpinWheelRewardType>();
	#endregion

	private void Start()
    {
        _spinning = false;
        GoButton.onClick.AddListener(Spin);
        BackButton.onClick.AddListener(Close);
        // The shake tween is created paused and kept alive, so OnSpinStop can restart it on each
        // spin and OnTap can pause it.
        _shakeChestTween = ChestImage.transform.DOShakeScale(1f, .1f, 10).SetAutoKill(false).Pause();
        _tokenImageStartPos = TokenImage.rectTransform.anchoredPosition;
        RefreshMoneys();
        RefreshTokens();

        // The first callback puts the token image back at its starting position before each
        // playback, because the sequence moves it up by 100. RefreshTokens runs 0.125 s in, while
        // the token label is punching.
        _tokenSpentSequence = DOTween.Sequence()
            .AppendCallback(() => { TokenImage.rectTransform.anchoredPosition = _tokenImageStartPos; })
            .Append(TokenGameObject.transform.DOPunchScale(Vector3.one * 0.1f, 0.25f, 10))
            .Insert(0f, TokenImage.DOFade(1f, 0.1f))
            .Insert(0f, TokenImage.rectTransform.DOAnchorPosY(100f, 0.25f, false))
            .Append(TokenImage.rectTransform.DOPunchScale(Vector3.one * 0.1f, 0.25f, 10))
            .Append(TokenImage.DOFade(0f, 0.1f))
            .InsertCallback(0.125f, RefreshTokens)
            .SetAutoKill(false)
            .Pause();
    }

    private void RefreshMoneys()
    {
	    UiMoneyController.GemsText.text = User.Instance.Gems.ToString();
	    UiMoneyController.KamaText.text = User.Instance.Gold.ToString();
    }

    private void RefreshTokens()
    {
        int tokens = User.Instance.Tokens;
        TokenLabel.text = tokens.ToString();

        // The Go button is enabled only when no spin is running and at least one token is left. It
        // is shown as selected whenever it is disabled.
        bool interactable = !_spinning && tokens > 0;
        GoButton.interactable = interactable;
        GoButton.GetComponent<SelectionButton>().SetSelected(!interactable);
    }

    private void Update()
    {
        // Nothing happens until OnSpinStop has shown the reward panel. Taps are handled as soon as
        // it is visible; the countdown only delays the tap-to-pass label.
        if (!RewardPanel.activeSelf)
            return;
        if (!Mathf.Approximately(_currentWaitDuration, -1f))
        {
            if (_currentWaitDuration <= 0f)
            {
                _currentWaitDuration = -1f;
                DisplayPushToPassLabel();
            }
            else
            {
                _currentWaitDuration -= Time.deltaTime;
            }
        }

        if (MenkoiUtils.IsTapping())
            OnTap();
    }

    private void OnTap()
    {
        // The first tap opens the chest or purse and starts its animation. The second tap skips
        // whatever animation is left and ends the reward screen.
        if (_chestOpenned)
        {
            // Stops the item and money coroutines partway through. FinishRewardItemsAnimation then
            // puts item rewards in their end state. For money rewards, the balance labels are set
            // again by RefreshMoneys on the next Reset.
            StopAllCoroutines();

            if (_spinWheelReward.RewardType != SpinWheelRewardType.Gems &&
                _spinWheelReward.RewardType != SpinWheelRewardType.Kamas)
            {
                FinishRewardItemsAnimation();
            }

            if (_kamasSound != null)
            {
                AudioManager.Get().StopSnapshot(_kamasSound);
            }

            RewardPanel.SetActive(false);
            // With no relaunch panel yet, this check is skipped and ShowRetry creates one. A full
            // Reset happens here only when an existing panel reports that no relaunch type is
            // left.
            if (_relaunchHandler != null && !_relaunchHandler.HasAvailableRelaunchType())
            {
                Reset();
                return;
            }

            ShowRetry();
        }
        else
        {
            _chestOpenned = true;
            _shakeChestTween.Pause();
            OnChestOpenned();
        }
    }

    private void OnDestroy()
    {
        if (_kamasSound != null)
        {
            AudioManager.Get().StopSnapshot(_kamasSound);
        }
    }

    private void Reset(bool relaunch = false)
    {
        if (!relaunch)
        {
            // Analytics fire only here, on a full reset. Only the reward the player finally keeps
            // is reported, never the ones reverted by a relaunch. Sent before ClearRewardsView
            // empties _rewardItems.
            ValidRewardEvent();
        }
        // The cleanup is shared by both modes. Only a full reset restores the god image and
        // forgets the types won, so a relaunch keeps excluding them.
        ClearRewardsView();
        _spinning = false;
        BackButton.interactable = true;
        Root.SetButtonActive(true);
        _chestOpenned = false;
        TapToPassText.gameObject.SetActive(false);
        MoneyPanelGameObject.SetActive(false);
        RefreshTokens();
        RefreshMoneys();
        if (!relaunch)
        {
            _previousTypes.Clear();
            EcaGodCanvasGroup.DOFade(1f, 0.25f);
        }
        // Cancels any pending tap-to-pass countdown, so it cannot fire after the panel is hidden.
        _currentWaitDuration = -1f;
    }

    private void ClearRewardsView()
    {
        RefreshMoneys();

        // _rewardItems stays null until the first GenerateReward, so before any spin there is
        // nothing to destroy.
        if (_rewardItems != null)
        {
            _rewardItems.Clear();

            foreach (GameObject reward in _rewardsGo)
            {
                Destroy(reward);
            }
            _rewardsGo.Clear();
        }
    }

    private void RelaunchWithGems()
    {
        // Both relaunch paths report under the current _wheelUid, which a relaunch keeps, so these
        // events share an id with the final PlayWheel event.
        DataAnalyzeManager.Instance.Send(new WheelRelaunch
        {
            Wheel = _wheelUid.ToString(),
            Action = nameof(RelaunchType.Gems),
            Gems = PetSettingsHandler.Instance.PetSettings.SpinWheelRetryGemCost
        });
        Relaunch();
    }

    private void RelaunchWithAd()
    {
        DataAnalyzeManager.Instance.Send(new WheelRelaunch
        {
            Wheel = _wheelUid.ToString(),
            Action = nameof(RelaunchType.Ad)
        });
        Relaunch();
    }

    /// <summary>
    /// The order matters: RevertReward needs the current reward type, MoneyGainCount and
    /// _rewardItems, and Reset(true) then empties _rewardItems. SpinInternal(true) skips the token
    /// cost and the god fade.
    /// </summary>
    private void Relaunch()
    {
        RevertReward();
        Reset(true);
        SpinInternal(true);
    }

    private void ShowRetry()
    {
        if (_relaunchHandler == null)
        {
            GameObject relaunchPanel = Instantiate(SpinWheelRelaunchPrefab);
            _relaunchHandler = relaunchPanel.GetComponent<RelaunchHandler>();
        }
        string body = TranslationBase.Instance.GetTranslationFor("RelaunchSpinWheel");
        // The panel is built only once per screen and reused; its arguments are set on every
        // retry. The last argument carries the gem gain, and only for a Gems reward.
        _relaunchHandler.InitWith(body, PetSettingsHandler.Instance.PetSettings.SpinWheelRetryGemCost, RelaunchWithGems, RelaunchWithAd,
                () =>
                {
                    Reset();
                }, _spinWheelReward.RewardType == SpinWheelRewardType.Gems ? MoneyGainCount : 0);
        _relaunchHandler.ScrollIn();
    }

    private void OnChestOpenned()
    {
        // Item rewards open the chest and fly the items out. Kamas and Gems rewards instead rain
        // coins of the matching sprite onto the matching balance label.
        switch (_spinWheelReward.RewardType)
        {
            case SpinWheelRewardType.Food:
            case SpinWheelRewardType.Treatment:
            case SpinWheelRewardType.Custom:
            case SpinWheelRewardType.Decoration:

                AudioManager.Play("event:/GUI/GUI_WheelChestOpen");

                ChestImage.sprite = OpenChestTexture;

                StartCoroutine(RewardItemsAnimation());
                break;
            case SpinWheelRewardType.Kamas:
                StartCoroutine(PlayTotalMoneyGain(UiMoneyController.KamaText, KamaSprite, MoneyGainCount));
                break;
            case SpinWheelRewardType.Gems:
                StartCoroutine(PlayTotalMoneyGain(UiMoneyController.GemsText, GemSprite, MoneyGainCount));
                break;
        }
    }

    /// <summary>
    /// Animates the items one at a time, 0.6 s apart. Each icon starts at the chest, jumps back to
    /// the layout position it had, and punches at 0.5 s. Its decoration appears at 0.4 s and spins
    /// without end once the sequence completes.
    /// </summary>
    private IEnumerator RewardItemsAnimation()
    {
        foreach (GameObject reward in _rewardsGo)
        {
            AudioManager.Play("event:/GUI/GUI_BonusGen");

            Transform rewardImage = reward.transform.Find("img_rewardIcon");
            Transform rewardDeco = reward.transform.Find("img_rewardDeco");
            Vector3 oldPos = rewardImage.position;
            rewardImage.position = ChestImage.transform.position;
            rewardDeco.localScale = Vector3.zero;

            Sequence sequ = DOTween.Sequence();
            sequ.Insert(0f, rewardImage.DOScale(1f, 0.2f));
            sequ.Insert(0f, rewardImage.DOJump(oldPos, 2f, 1, 0.5f));
            sequ.Insert(0.5f, rewardImage.DOPunchScale(Vector3.one * 0.1f, 0.5f, 10));
            sequ.InsertCallback(0.4f, () =>
            {
                rewardDeco.gameObject.SetActive(true);
            });
            sequ.Insert(0.4f, rewardDeco.DOScale(0.5f, 0.2f));
            sequ.OnComplete(() =>
            {
             	rewardDeco.DORotate(Vector3.forward * 360f, 3f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).Play();
            });

            ChestImage.transform.DOPunchScale(Vector3.one * 0.1f, 0.5f, 10);
            yield return new WaitForSeconds(0.6f);
        }
    }

    /// <summary>
    /// Puts every reward item in its end state at once, for when a tap cuts RewardItemsAnimation
    /// short. DOComplete finishes any jump still running on the icon, and the endless decoration
    /// spin is started here because the completion callback may never run.
    /// </summary>
    private void FinishRewardItemsAnimation()
    {
        foreach (GameObject reward in _rewardsGo)
        {
            Transform rewardImage = reward.transform.Find("img_rewardIcon");
            Transform rewardDeco = reward.transform.Find("img_rewardDeco");

            rewardImage.localScale = Vector3.one;
            rewardImage.transform.DOComplete();
            rewardDeco.gameObject.SetActive(true);
            rewardDeco.localScale = Vector3.one * 0.5f;
            rewardDeco.DORotate(Vector3.forward * 360f, 3f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1).Play();
        }
    }

    private IEnumerator PlayTotalMoneyGain(Text toText, Sprite sprite, int gain)
    {
        _kamasSound = AudioManager.Play("event:/GUI/GUI_CoinLoop");

        // The coin count is capped at 100, and the delay per coin is 3 s over that count, clamped
        // to 0.01 to 1 s. For example, a gain of 7 gems gives 7 coins about 0.43 s apart; 150
        // kamas gives 100 coins 0.03 s apart.
        float baseTotalTime = 3f;
        int newGain = Math.Min(100, gain);
        float timing = Mathf.Min(1f, Mathf.Max(0.01f, baseTotalTime / newGain));

        // The label count-up runs alongside the coins and is not awaited. It uses the uncapped
        // gain, so 150 kamas counts up by one every 0.02 s.
        StartCoroutine(PlayMoneyText(toText, gain, baseTotalTime / gain));

        for (int i = 0; i < newGain; i++)
        {
            // Each PlayMoneyGain waits for its own timing, so the coins launch one after another
            // and the coin sound stops after the last one.
            yield return StartCoroutine(PlayMoneyGain(toText, sprite, timing, i));
        }
        AudioManager.StopEvent(_kamasSound);
        _kamasSound = null;
    }

    private IEnumerator PlayMoneyText(Text toText, int gain, float time)
    {
        // The label is read as it stands, so the label must hold a plain integer. The last
        // assignment sets it to start plus gain, so the final value is exact however the frames
        // fell.
        int previous = Int32.Parse(toText.text);
        for (int i = 0; i < gain; i++)
        {
            toText.text = (Int32.Parse(toText.text) + 1).ToString();
            yield return new WaitForSeconds(time);
        }

        toText.text = (previous+gain).ToString();
    }

    private IEnumerator PlayMoneyGain(Text toText, Sprite sprite, float timing, int index)
    {
        ChestImage.transform.DOPunchScale(Vector3.one * 0.1f, timing, 10);
        // The delay of 0.6 s lets the label's punch come after the coin's 0.5 s flight to it.
        toText.transform.parent.DOPunchScale(Vector3.one * 0.1f, timing, 10).SetDelay(0.6f);

        GameObject moneyGo = ObjectPooler.GetPooledObject();

        // The pooled coin is made a world-space canvas on the FrontUI sorting layer, so it draws
        // above the rest of the interface while it flies.
        Canvas canvas = moneyGo.GetComponent<Canvas>();
        canvas.renderMode = RenderMode.WorldSpace;
        canvas.overrideSorting = true;
        canvas.worldCamera = Camera.main;
        canvas.sortingLayerName = "FrontUI";
        canvas.sortingOrder = 5;

        moneyGo.name = "Money " + index;

        // Each coin starts at the chest with a random x offset between -50 and 25, so the coins do
        // not stack on one spot.
        Vector3 kamaPos = new Vector3(Random.Range(-50f, 25f), 0, -1);
        Transform moneyGoTransform = moneyGo.transform;
        moneyGoTransform.localScale = Vector3.one;
        moneyGoTransform.localPosition = ChestImage.transform.position + kamaPos;

        Image moneyImage = moneyGo.GetComponent<Image>();
        moneyImage.sprite = sprite;
        moneyImage.color = new Color(1f, 1f, 1f, 0f);

        moneyGo.SetActive(true);

        // The coin flies to the balance label in 0.5 s, fades in over 0.05 s and fades out from
        // 0.4 s. It is deactivated when the sequence completes.
        DOTween.Sequence()
            .Insert(0f, moneyGoTransform.DOMove(toText.transform.position, 0.5f, false))
            .Insert(0f, moneyImage.DOFade(1f, 0.05f))
            .Insert(0.4f, moneyImage.DOFade(0f, 0.1f))
            .OnComplete(() => { moneyGo.SetActive(false); })
            .Play();

        yield return new WaitForSeconds(timing);
    }

    private void DisplayPushToPassLabel()
    {
        TapToPassText.gameObject.SetActive(true);
        // The looping sequence takes the label as its id, so this DOKill stops an earlier pulse
        // before a new one starts from full transparency.
        TapToPassText.DOKill();
        TapToPassText.color = new Color(1f, 1f, 1f, 0f);
        DOTween.Sequence()
            .Append(TapToPassText.DOFade(1f, 1))
            .SetLoops(-1, LoopType.Yoyo)
            .SetId(TapToPassText)
            .Play();
    }

    private IEnumerator TokenSpent()
    {
        // The token is spent before the wheel turns. RefreshTokens keeps the Go button disabled
        // because _spinning is already true.
        User.Instance.Tokens--;
        RefreshTokens();
        _tokenSpentSequence.Restart(true);
        yield return new WaitUntil(() => _tokenSpentSequence.IsComplete());
    }

    public void Close()
    {
        SceneHandler.Load("Scenes/main");
    }

    public void Spin()
    {
        spinButtonFX.Play();
        // A new id is made only for a spin the player starts. Relaunches go through SpinInternal
        // directly and keep it.
        _wheelUid = Guid.NewGuid();
        if (_relaunchHandler != null)
        {
            _relaunchHandler.Clear();
        }
        SpinInternal();
    }
        
    public void SpinInternal(bool relaunch = false)
    {
        if (!relaunch)
        {
            EcaGodCanvasGroup.DOFade(0f, 0.25f);
        }
        // All exits and the Go button are disabled for the whole spin. Reset enables them again.
        Root.SetButtonActive(false);
        BackButton.interactable = false;
        GoButton.interactable = false;
        GoButton.GetComponent<SelectionButton>().SetSelected(true);
        StartCoroutine(SpinCoroutine(relaunch));
    }

    private IEnumerator SpinCoroutine(bool relaunch)
    {
        _spinning = true;

        if (!relaunch)
        {
            yield return StartCoroutine(TokenSpent());
        }
        
        // The draw range is the sum of drop rates of types not yet won. For example, once Food is
        // excluded, 0.94 drops to 0.69.
        _total = 0;

        foreach (SpinWheelReward reward in SpinWheelRewards)
        {
            if (_previousTypes.Contains(reward.RewardType))
                continue;

            _total += reward.DropRate;
        }

        _spinWheelReward = null;

        int index = -1;

        // Draws again until RewardInvalid accepts the result. Each pass calls GenerateReward
        // again, so a rejected skin or decoration is replaced by a fresh pick.
        while (RewardInvalid())
        {
            float randomNumber = Random.Range(0f, _total);
            float counter = 0f;
            index = 0;

            // Running sum over the allowed segments. For example, on a first spin with a draw of
            // 0.3, Gems reaches 0.04 and Food 0.29; Kamas reaches 0.37 and stops the loop at index
            // 2.
            for (; index < SpinWheelRewards.Count; index++)
            {
                SpinWheelReward reward = SpinWheelRewards[index];
                if (_previousTypes.Contains(reward.RewardType)) 
				    continue;
                
                counter += reward.DropRate;

                if (counter > randomNumber)
                    break;
            }

            _spinWheelReward = SpinWheelRewards[index];

            GenerateReward();
        }

        _previousTypes.Add(_spinWheelReward.RewardType);

        // The reward is granted and saved here, before the wheel even turns. RevertReward undoes
        // it if the player relaunches.
        ValidReward();

        Vector3 basePos = NeedleCollider.gameObject.transform.position;

        int curveIndex = Random.Range(0, AnimationCurves.Count);

        Debug.Log("Selected curve = " + curveIndex);

        AnimationCurve randomCurve = AnimationCurves[curveIndex];

        // Segment index to final angle: the wheel turns seven full turns plus this fraction of a
        // turn, clockwise. For example, index 2 gives 1 - 3/12 = 0.75, so 2520 + 270 degrees;
        // index 11 gives 1 - 0 = 1, a whole extra turn.
        float percent = 1f - (index + 1) % 12f / 12f;

        spinFX.Play();
        FMOD.Studio.EventInstance spinWheelRoll = AudioManager.Play("event:/GUI/GUI_WheelSpin");
             
        WheelGameObject.transform.DORotate(Vector3.back * 360f * 7f + percent * 360f * Vector3.back, 5f, RotateMode.FastBeyond360)
            .SetEase(randomCurve)
            .OnUpdate(() =>
            {
            })
            .OnComplete(() =>
        {
            PrepareDisplayReward();
            AudioManager.Get().StopSnapshot(spinWheelRoll);

            // The needle is put back at the position and zero rotation it had before the spin.
            NeedleCollider.gameObject.transform.DORotate(Vector3.zero, 0.5f, RotateMode.FastBeyond360);
            NeedleCollider.gameObject.transform.DOMove(basePos, 0.5f);

            OnSpinStop();
        });
    }

    #region Reward Generation

    /// <summary>
    /// A reward is rejected when none is drawn yet, or when a Custom or Decoration reward holds an
    /// item whose inventory count has reached its MaxQuantity. Food and Treatment rewards are never
    /// rejected.
    /// </summary>
    private bool RewardInvalid()
    {
        if (_spinWheelReward == null)
        {
            return true;
        }

        if (_spinWheelReward.RewardType == SpinWheelRewardType.Custom ||
            _spinWheelReward.RewardType == SpinWheelRewardType.Decoration)
        {
            foreach (ItemInfo item in _rewardItems)
            {
                if (Inventory.Instance.GetItemQuantity(item.ItemId) >= item.MaxQuantity)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private void PrepareDisplayReward()
    {
        switch (_spinWheelReward.RewardType)
        {
            // Money rewards show a purse and the amount. Item rewards show a closed chest, which
            // OnChestOpenned later swaps for the open one.
            case SpinWheelRewardType.Kamas:
                ChestImage.sprite = KamasPurse;
                MoneyPanelGameObject.SetActive(true);
                MoneyText.text = "+ " + MoneyGainCount;
                break;
            case SpinWheelRewardType.Gems:
                ChestImage.sprite = GemsPurse;
                MoneyPanelGameObject.SetActive(true);
                MoneyText.text = "+ " + MoneyGainCount;
                break;
            case SpinWheelRewardType.Food:
            case SpinWheelRewardType.Treatment:
            case SpinWheelRewardType.Custom:
            case SpinWheelRewardType.Decoration:
                ChestImage.sprite = CloseChestTexture;
                foreach (ItemInfo item in _rewardItems)
                {
                    // One prefab per item is parented to RewardsPanel without keeping world
                    // position, so the layout places it. The icon starts at zero scale for
                    // RewardItemsAnimation to grow.
                    GameObject reward = Instantiate(SpinWheelRewardPrefab);
                    Transform icon = reward.transform.Find("img_rewardIcon");
                    icon.GetComponent<Image>().sprite = item.Icon;
                    icon.localScale = Vector3.zero;
                    reward.transform.SetParent(RewardsPanel, false);
                    reward.transform.localScale = Vector3.one*0.75f;
                    _rewardsGo.Add(reward);
                }
                break;
        }
    }

    /// <summary>
    /// Mirrors ValidReward: it subtracts the same MoneyGainCount or removes one of each granted
    /// item, and then saves both pet and account.
    /// </summary>
    private void RevertReward()
    {
        switch (_spinWheelReward.RewardType)
        {
            case SpinWheelRewardType.Kamas:
                User.Instance.Gold -= MoneyGainCount;
                break;
            case SpinWheelRewardType.Gems:
                User.Instance.Gems -= MoneyGainCount;
                break;
            case SpinWheelRewardType.Food:
            case SpinWheelRewardType.Treatment:
            case SpinWheelRewardType.Custom:
            case SpinWheelRewardType.Decoration:
                foreach (ItemInfo itemInfo in _rewardItems)
                {
                    Inventory.Instance.RemoveItem(itemInfo.ItemId, 1);
                }
                break;

        }
        SaveManager.Instance.SavePet();
        SaveManager.Instance.SaveAccount();
    }

    private void GenerateReward()
    {
        // A new list is made on every call, so items from a rejected draw are dropped.
        _rewardItems = new List<ItemInfo>();
        switch (_spinWheelReward.RewardType)
        {
            case SpinWheelRewardType.Kamas:
                // Integer Random.Range leaves out its upper bound, so kamas range from 100 to 200
                // and gems from 5 to 10.
                MoneyGainCount = Random.Range(100, 201);
                break;
            case SpinWheelRewardType.Gems:
                MoneyGainCount = Random.Range(5, 11);
                break;
            case SpinWheelRewardType.Food:
                // Food gives five items and Treatment three. GetPonderatedItem leaves out items
                // already in _rewardItems, so the items in one reward are all different.
                for (int i = 0; i < 5; ++i)
                {
                    _rewardItems.Add(GetPonderatedItem(ItemType.Food));
                }
                break;
            case SpinWheelRewardType.Treatment:
                for (int i = 0; i < 3; ++i)
                {
                    _rewardItems.Add(GetPonderatedItem(ItemType.Treatment));
                }
                break;
            case SpinWheelRewardType.Custom:
                // Only skins flagged as wheel-exclusive can be won, and one is picked uniformly.
                List<ItemInfo> skinPool = ItemManager.Instance.ItemsInfosByType[ItemType.Skin].FindAll((ItemInfo i) =>
                {
                    SkinItemInfo skin = (SkinItemInfo)i;
                    return skin.SpinWheelExclusive;
                });
                for (int i = 0; i < 1; ++i)
                {
                    _rewardItems.Add(skinPool[UnityEngine.Random.Range(0, skinPool.Count)]);
                }
                break;
            case SpinWheelRewardType.Decoration:
                // Decoration rewards draw one item uniformly from wheel-exclusive decorations and
                // backgrounds together.
                List<ItemInfo> backgroundPool = ItemManager.Instance.ItemsInfosByType[ItemType.Decoration].FindAll((ItemInfo i) =>
                {
                    DecorationItemInfo decoration = (DecorationItemInfo)i;
                    return decoration.SpinWheelExclusive;
                });
                backgroundPool.AddRange(ItemManager.Instance.ItemsInfosByType[ItemType.Background].FindAll((ItemInfo i) =>
                {
                    BackgroundItemInfo background = (BackgroundItemInfo)i;
                    return background.SpinWheelExclusive;
                }));
                for (int i = 0; i < 1; ++i)
                {
                    _rewardItems.Add(backgroundPool[UnityEngine.Random.Range(0, backgroundPool.Count)]);
                }
                break;
        }
    }

    private ItemInfo GetPonderatedItem(ItemType itemType)
    {
        // Items already chosen for this reward are removed from the candidates, and their weights
        // come off the total, so the draw covers only the rest.
        int maxPrice = ItemManager.Instance.MaxPriceByType[itemType];
        List<ItemInfo> itemInfos = ItemManager.Instance.ItemsInfosByType[itemType];
        List<ItemInfo> allItemInfos = new List<ItemInfo>(itemInfos);
        int inversedTotalPrice = ItemManager.Instance.InversedTotalPriceByType[itemType];
        foreach (ItemInfo item in _rewardItems)
        {
            allItemInfos.Remove(item);
            inversedTotalPrice -= (maxPrice - item.PonderatedPrice());
        }
        
        float randomNumber = UnityEngine.Random.Range(0f, (float)inversedTotalPrice);
        float counter = 0f;

        // An item's weight is maxPrice minus its price, so cheaper items come up more often.
        // maxPrice is stored one above the top price, so an item at the top price has weight 1.
        // For example, with maxPrice 100, a price of 40 gives a weight of 60.
        foreach (ItemInfo itemInfo in allItemInfos)
        {
            counter += (maxPrice - itemInfo.PonderatedPrice());
            if (counter > randomNumber)
            {
                return itemInfo;
            }
        }
        // Reached only if no running weight passes the drawn number.
        return null;
    }

    private void ValidReward()
    {
        // Money goes straight into the user balance. Items go to the inventory through
        // SetItemRewards, and both saves run for every type.
        switch (_spinWheelReward.RewardType)
        {
            case SpinWheelRewardType.Kamas:
                User.Instance.Gold += MoneyGainCount;
                break;
            case SpinWheelRewardType.Gems:
                User.Instance.Gems += MoneyGainCount;
                break;
            case SpinWheelRewardType.Food:
            case SpinWheelRewardType.Treatment:
            case SpinWheelRewardType.Custom:
            case SpinWheelRewardType.Decoration:
                SetItemRewards();
                break;
        }
        SaveManager.Instance.SavePet();
        SaveManager.Instance.SaveAccount();
    }

    private void ValidRewardEvent()
    {
        // Money rewards send one event with the amount. Item rewards send one event per item, all
        // with the same wheel id.
        switch (_spinWheelReward.RewardType)
        {
            case SpinWheelRewardType.Kamas:
                DataAnalyzeManager.Instance.Send(new PlayWheel{
                    Wheel = _wheelUid.ToString(),
                    Kamas = MoneyGainCount
                });
                break;
            case SpinWheelRewardType.Gems:
                DataAnalyzeManager.Instance.Send(new PlayWheel {
                    Wheel = _wheelUid.ToString(),
                    Gems = MoneyGainCount
                });
                break;
            case SpinWheelRewardType.Food:
            case SpinWheelRewardType.Treatment:
            case SpinWheelRewardType.Custom:
            case SpinWheelRewardType.Decoration:
                foreach (ItemInfo itemInfo in _rewardItems)
                {
                    DataAnalyzeManager.Instance.Send(new PlayWheel
                    {
                        Wheel = _wheelUid.ToString(),
                        Item = itemInfo.ItemId
                    });
                }
                break;
        }
    }

    #endregion

    #region End animation

    private void OnSpinStop()
    {
        AudioManager.Play("event:/GUI/GUI_WheelChestGet");

        spinEndFX.Play();
        _shakeChestTween.Restart(true);
        // Starts the 2 s countdown that Update uses to show the tap-to-pass label. Showing
        // RewardPanel is what lets Update start taking taps.
        _currentWaitDuration = WaitDurationBase;

        RewardPanel.SetActive(true);
    }
    #endregion
    private void SetItemRewards()
    {
        // Adds one of each listed item; this list holds no repeats for Food and Treatment, and a
        // single item for Custom and Decoration.
        foreach (ItemInfo itemInfo in _rewardItems)
        {
            Inventory.Instance.AddItem(itemInfo.ItemId, 1);
        }
    }
}
