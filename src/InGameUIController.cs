using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main scene's HUD: the pet's gauges, the growth bonus, the frost over a frozen pet, the
/// play and sleep buttons and the item menu.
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

    private void Awake()
    {
        PlayButton.onClick.AddListener(() => Pet.Instance.PlayGame());
        SleepButton.onClick.AddListener(() => Pet.Instance.MakePetSleep());
    }

    private void Start()
    {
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
        DirtinessText.text = Mathf.FloorToInt(data.Dirtiness).ToString();
    }

    private static void SetGauge(Text text, Image gauge, float value, float max)
    {
        text.text = Mathf.CeilToInt(value).ToString();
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
