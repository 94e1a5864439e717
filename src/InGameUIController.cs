using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main scene's HUD: the pet's gauges, the growth bonus, the frost over a frozen pet, the
/// play and sleep buttons, the item menu, and the buttons that open friends, duels, visits, the
/// garden, the incubator, the beauty contest, the spin wheel, the news and the shop.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class InGameUIController : MonoBehaviour
{
    public ItemMenu Menu;

    public Text PetNameText;
    public Text HealthText;
    public Text HappinessText;
    public Text HungrinessText;
    public Text EnergyText;
    public Text DirtinessText;
    public Text EvolutionText;
    public Image HealthGauge;
    public Image HappinessGauge;
    public Image HungrinessGauge;
    public Image EnergyGauge;
    public Image EvolutionGauge;

    /// <summary>
    /// Shown while a growth mushroom speeds the evolution up.
    /// </summary>
    public Text EvolutionFactorText;

    public CanvasGroup FrostEffect;

    public Button PlayButton;
    public Button SleepButton;
    public Button FriendsButton;
    public Button VersusButton;
    public Button VisitButton;
    public Button GardenButton;
    public Button IncubatorButton;
    public Button BeautyContestButton;
    public Button SpinWheelButton;
    public Button NewsButton;
    public ButtonShop ShopButton;
    public IncubatorController IncubatorPrefab;

    private void Awake()
    {
        PlayButton.onClick.AddListener(() => Pet.Instance.PlayGame());
        SleepButton.onClick.AddListener(() => Pet.Instance.MakePetSleep());
        FriendsButton.onClick.AddListener(() => Instantiate(GameHandler.Instance.FriendsPrefab));
        VersusButton.onClick.AddListener(() => Instantiate(GameHandler.Instance.VersusPrefab));
        VisitButton.onClick.AddListener(() => SceneHandler.Load(SceneHandler.FriendVisit1));
        GardenButton.onClick.AddListener(() => SceneHandler.Load(SceneHandler.Garden));
        IncubatorButton.onClick.AddListener(() => Instantiate(IncubatorPrefab));
        BeautyContestButton.onClick.AddListener(SceneHandler.LoadBeautyContest);
        SpinWheelButton.onClick.AddListener(() => SceneHandler.Load(SceneHandler.SpinWheel));
        NewsButton.onClick.AddListener(() => Instantiate(GameHandler.Instance.NewsPrefab));
    }

    private void Start()
    {
        // The garden opens once a pet has ended its life there.
        GardenButton.gameObject.SetActive(User.Instance.HasOnePetFinished());
        RefreshEvolutionFactor(false);
        RefreshGauges();
    }

    private void Update()
    {
        RefreshGauges();
    }

    private void RefreshGauges()
    {
        PetDataController data = GameHandler.Instance == null ? null : GameHandler.Instance.PetDataController;
        if (data == null || data.PetData == null)
        {
            return;
        }
        float max = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE;
        PetNameText.text = data.Name;
        SetGauge(HealthText, HealthGauge, data.Health, max);
        SetGauge(HappinessText, HappinessGauge, data.Happiness, max);
        SetGauge(HungrinessText, HungrinessGauge, data.Hungriness, max);
        SetGauge(EnergyText, EnergyGauge, data.Energy, max);
        SetGauge(EvolutionText, EvolutionGauge, data.Evolution, max);
        DirtinessText.text = data.Dirtiness.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
    }

    private static void SetGauge(Text text, Image gauge, float value, float max)
    {
        text.text = value.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
        gauge.fillAmount = max > 0 ? value / max : 0f;
    }

    /// <summary>
    /// Fades the frost in over a frozen pet, or out.
    /// </summary>
    public void CheckFrostEffect(float duration)
    {
        PetDataController data = GameHandler.Instance.PetDataController;
        bool frozen = data.PetData != null && data.IsFrozen();
        FrostEffect.gameObject.SetActive(true);
        FrostEffect.DOFade(frozen ? 1f : 0f, duration);
        FrostEffect.blocksRaycasts = false;
    }

    /// <summary>
    /// Shows the growth bonus ("+20%"), with a bump when it has just changed.
    /// </summary>
    public void RefreshEvolutionFactor(bool animate)
    {
        float factor = GameHandler.Instance.PetDataController.GetGrowthFactor();
        EvolutionFactorText.gameObject.SetActive(factor > 0f);
        EvolutionFactorText.text = "+" + Mathf.RoundToInt(factor * 100f) + "%";
        if (animate)
        {
            EvolutionFactorText.transform.DOPunchScale(Vector3.one * 0.3f, 0.5f);
        }
    }
}
