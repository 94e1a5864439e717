/*
 * Fills an item tooltip for the shop and fades it in. InitTooltipWithItem writes the name and,
 * when given a level above zero, adds the level, tendency and stat bonus. It then shows the
 * details each item type needs: scaled food stats, soap bonuses or a description. ResetUI hides
 * the description, the stats panel and the soap pane. InitTooltipWithItem only ever turns the last
 * two on, so calling ResetUI clears a reused tooltip between items.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class UiItemTooltip : MonoBehaviour
{
    public Text ItemName;
    public Text ItemDesc;
    public CanvasGroup TooltipPanel;

    public GameObject CharacsPanel;
    public UiItemTooltipCharac HealthPane;
    public UiItemTooltipCharac JoycePane;
    public UiItemTooltipCharac FoodPane;
    public UiItemTooltipCharac EnergyPane;
    public UiItemTooltipCharac WeightPane;

    public UiItemTooltipCharac BeautyPane;
    public UiItemTooltipCharac DirtyPane;
    public GameObject TendencyGo;
    public Image TendencyBg;
    public Image TendencyIcon;

    public Text StatText;

    public GameObject SkinAndSoapPane;

    /// <summary>
    /// Assigns the main camera to the canvas, then fades the panel from transparent to opaque over
    /// 0.2 s with DOTween.
    /// </summary>
    void Start()
    {
        GetComponent<Canvas>().worldCamera = Camera.main;
        TooltipPanel.alpha = 0;
        TooltipPanel.DOFade(1, 0.2f);
    }

    public void InitTooltipWithItem(ItemInfo itemInfo, int level = 0)
    {
        var petController = GameHandler.Instance.PetDataController;
        int menkoiTypeId = petController.PetData.MenkoiTypeId;
        LocalEvolution currentEvo = petController.CurrentLocalEvolution;
        var type = itemInfo.ItemType;

        // A level of 0 (the default) or below means no level: no suffix is added, and the tendency
        // and stat text are left as they were.
        var isWithLevel = level > 0;
        ItemName.text = itemInfo.GetTranslatedName() + (isWithLevel ? " " + TranslationBase.Instance.GetTranslationFor("ItemLevel", level.ToString()) : "");

        if (isWithLevel)
        {
            // The item's stat type picks an evolution, whose number selects both the tendency
            // color and the pet face icon for the current pet type.
            int evolution = (int)PetDataController.GetEvolutionTypeFromStat(itemInfo.ItemStatType);

            TendencyGo.SetActive(true);
            TendencyBg.color = UiFriendUtils.EvolutionColor(evolution);
            TendencyIcon.sprite = UiFriendUtils.PetIconFace(menkoiTypeId, evolution);

            var statBonusForLevel = PetDataController.GetSkinItemStatBonusForLevelForDisplay(level);
            // Skins show the skin bonus for this level; every other type with a level shows the
            // decoration bonus.
            StatText.text = "+" + (itemInfo.ItemType == ItemType.Skin
                                          ? statBonusForLevel
                                          : PetDataController.GetDecorationItemStatBonusForLevelForDisplay(level));
        }

        switch (type)
        {
            case ItemType.None:
                break;
            case ItemType.Food:
                FoodItemInfo foodInfo = (FoodItemInfo)itemInfo;

                // The stats panel is only switched on here, never off; a zero stat hides just its
                // own pane.
                if (foodInfo.HasCharacs())
                {
                    CharacsPanel.SetActive(true);
                }

                // A stat of zero hides its pane; any other shows it with its value.
                if (foodInfo.Health == 0)
                {
                    HealthPane.gameObject.SetActive(false);
                }
                else
                {
                    HealthPane.gameObject.SetActive(true);
                    HealthPane.Value.text = GetCharacText(foodInfo.Health);
                }

                if (foodInfo.Happiness == 0)
                {
                    JoycePane.gameObject.SetActive(false);
                }
                else
                {
                    JoycePane.gameObject.SetActive(true);
                    // Happiness and satiety are scaled by the current evolution's eating factors
                    // and colored by them; health uses factor 1.
                    JoycePane.Value.text = GetCharacText(foodInfo.Happiness, currentEvo.EatHappinessFactor);
                }

                if (foodInfo.Satiety == 0)
                {
                    FoodPane.gameObject.SetActive(false);
                }
                else
                {
                    FoodPane.gameObject.SetActive(true);
                    FoodPane.Value.text = GetCharacText(foodInfo.Satiety, currentEvo.EatHungrinessFactor);
                }

                if (foodInfo.EnergyBonus == 0)
                {
                    EnergyPane.gameObject.SetActive(false);
                }
                else
                {
                    EnergyPane.gameObject.SetActive(true);
                    // Energy and calories are shown unscaled and uncolored, with "+" for
                    // positives; negatives keep their own minus sign.
                    EnergyPane.Value.text = (foodInfo.EnergyBonus > 0 ? "+" : string.Empty) + foodInfo.EnergyBonus;
                }

                if (foodInfo.Calories == 0)
                {
                    WeightPane.gameObject.SetActive(false);
                }
                else
                {
                    WeightPane.gameObject.SetActive(true);
                    WeightPane.Value.text = (foodInfo.Calories > 0 ? "+" : string.Empty) + foodInfo.Calories;
                }

                break;
            case ItemType.Treatment:
                TreatmentItemInfo treamentInfo = (TreatmentItemInfo)itemInfo;

                if (treamentInfo.TreatmentType == TreatmentType.Soap)
                {
                    SkinAndSoapPane.SetActive(true);

                    // Soap shows its dirtiness loss and beauty bonus in the shared skin and soap
                    // pane; other treatments show only the description.
                    DirtyPane.Value.text = "-" + treamentInfo.AdditionnalData.DirtinessLoss;
                    BeautyPane.Value.text = "+" + treamentInfo.AdditionnalData.BeautyBonus;
                }

                ItemDesc.gameObject.SetActive(true);
                ItemDesc.text = itemInfo.GetTranslatedDescription();
                break;
            case ItemType.Skin:
                ItemDesc.gameObject.SetActive(false);
                break;
            case ItemType.Decoration:
                ItemDesc.gameObject.SetActive(false);
                break;
            case ItemType.Background:
                ItemDesc.gameObject.SetActive(true);
                ItemDesc.text = itemInfo.GetTranslatedDescription();
                break;
            case ItemType.KamasPack:
            case ItemType.GemsPack:
                ItemDesc.gameObject.SetActive(true);
                ItemDesc.text = itemInfo.GetTranslatedDescription();
                break;
            // Any item type not listed throws, so a new ItemType needs a case here.
            default:
                throw new ArgumentOutOfRangeException();
        }

    }

    /// <summary>
    /// Scales value by factor, truncates toward zero and wraps the result in a rich-text color tag.
    /// For example, 10 with factor 1.5 gives "&lt;color=#008000ff&gt;+15&lt;/color&gt;", and -3.7
    /// with factor 1 gives a white "-3".
    /// </summary>
    private string GetCharacText(float value, float factor = 1)
    {
        return "<color=" + GetColorForFactor(factor) + ">" + (value > 0 ? "+" : string.Empty) + (int)(value * factor) + "</color>";
    }

    /// <summary>
    /// Approximately avoids exact float comparison: a factor of about 1 is white, above 1 green,
    /// below 1 dark red.
    /// </summary>
    private string GetColorForFactor(float factor)
    {
        return Mathf.Approximately(factor, 1) ? "#ffffffff" : (factor > 1 ? "#008000ff" : "#800000ff");
    }

    public void ResetUI()
    {
        ItemDesc.gameObject.SetActive(false);
        CharacsPanel.SetActive(false);
        SkinAndSoapPane.SetActive(false);
    }
}
