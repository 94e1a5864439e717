/*
 * Fills the shop's detail header for a selected article. Common fields come first, then either a
 * level comparison for level items or a row of stat bonuses, then the amount for currency packs.
 * Most display references are optional and checked before use, so one component can serve layouts
 * lacking some of them. Skins are previewed on the pet animation, when one is assigned, instead of
 * the flat icon.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class ShopHeader : MonoBehaviour {
    public Image ItemImage;
    public Text ItemName;
    public Text ItemDesc;
    public Image CurrencyImg;
    public Text CurrencyText;

    [CanBeNull] public PetAnimationHandler PetAnimationHandler;

    [CanBeNull] public Text CaracCalories, CaracDirty, CaracBeauty, CaracHappy, CaracSatiety, CaracEnergy, CaracHealth, MoneyTxt;
    [CanBeNull] public GameObject PanelCaracs, PanelCaracsSkin;
    public Image TendencyIcon, CaracArrow;
    public GameObject CurrentLevelGo;
    public Text CurrentLevelText, CurrentLevelStatText, NextLevelText, NextLevelStatText;
    public Image FatIcon, DirtyIcon, BeautyIcon;

    private void Awake() {
        // With no animation handler there is nothing to prepare; otherwise it is enabled, and its
        // static animation is refreshed and reset once here.
        if (!PetAnimationHandler) {
            return;
        }
        PetAnimationHandler.Enabled = true;
        PetAnimationHandler.UpdateStaticAnim();
        PetAnimationHandler.ResetStaticAnim();
    }

    public void Display(BaseShopArticle article) {
        ItemInfo item = article.Item;

        ItemImage.sprite = item.Icon;
        ItemName.text = item.GetTranslatedName();
        ItemDesc.text = item.GetTranslatedDescription();
        CurrencyText.text = item.Price.ToString();
        CurrencyImg.sprite = item.IsSoftPrice() ? article.IconKama : article.IconGem;

        int petBreed = GameHandler.Instance.PetDataController.PetData.MenkoiTypeId;
        if (FatIcon != null) {
            FatIcon.sprite = UiFriendUtils.PetIconFace(petBreed, (int)Stat.CALORIE);
        }

        if (DirtyIcon != null) {
            DirtyIcon.sprite = UiFriendUtils.PetIconFace(petBreed, (int)Stat.DIRTINESS);
        }

        if (BeautyIcon != null) {
            BeautyIcon.sprite = UiFriendUtils.PetIconFace(petBreed, (int)Stat.BEAUTY);
        }

        if (PetAnimationHandler != null) {
            SetSkinPet(item);
        }


        // Level items skip the stat bonus panel and show the current and next level instead.
        if (item.QuantityIslevel()) {
            FormatItemStat(item);
        } else {
            if (PanelCaracs) {
                PanelCaracs.SetActive(true);
            }

            if (PanelCaracsSkin) {
                PanelCaracsSkin.SetActive(false);
            }

            int energy = item.BonusEnergy();
            int health = item.BonusHealth();
            int satiety = item.BonusSatiety();
            int happiness = item.BonusHappiness();
            int calories = item.BonusCalories();

            TreatmentItemInfo treatment = item as TreatmentItemInfo;
            if (treatment != null) {
                // Treatments overwrite the item's own bonuses: FullHeal sets energy, health,
                // satiety and happiness to 100 each, the single-stat types set one of them, and
                // WeightLoss sets calories to -100.
                if (treatment.TreatmentType == TreatmentType.FullEnergy
                    || treatment.TreatmentType == TreatmentType.FullHeal) {
                    energy = 100;
                }

                if (treatment.TreatmentType == TreatmentType.FullHealth
                    || treatment.TreatmentType == TreatmentType.FullHeal) {
                    health = 100;
                }

                if (treatment.TreatmentType == TreatmentType.FullSaciety
                    || treatment.TreatmentType == TreatmentType.FullHeal) {
                    satiety = 100;
                }

                if (treatment.TreatmentType == TreatmentType.FullHappiness
                    || treatment.TreatmentType == TreatmentType.FullHeal) {
                    happiness = 100;
                }

                if (treatment.TreatmentType == TreatmentType.WeightLoss) {
                    calories = -100;
                }
            }


            if (CaracCalories != null) {
                FormatCharac(CaracCalories, calories);
            }

            if (CaracDirty != null) {
                // Dirtiness is negated, so BonusDirtiness 20 shows as -20 in red and -20 shows as
                // +20 in green.
                FormatCharac(CaracDirty, -item.BonusDirtiness());
            }

            if (CaracBeauty != null) {
                FormatCharac(CaracBeauty, item.BonusBeauty());
            }

            if (CaracHappy != null) {
                FormatCharac(CaracHappy, happiness);
            }

            if (CaracSatiety != null) {
                FormatCharac(CaracSatiety, satiety);
            }

            if (CaracEnergy != null) {
                FormatCharac(CaracEnergy, energy);
            }

            if (CaracHealth != null) {
                FormatCharac(CaracHealth, health);
            }
        }

        if (MoneyTxt != null) {
            FormatMoney(MoneyTxt, item);
        }
    }

    private void FormatItemStat(ItemInfo item) {
        int itemQuantity = Inventory.Instance.GetItemQuantity(item.ItemId);

        // Unlike in Display, these panels and level fields are used without null checks, so a
        // header that shows level items needs all of them assigned.
        PanelCaracs.SetActive(false);
        PanelCaracsSkin.SetActive(true);

        PetDataController petDataController = GameHandler.Instance.PetDataController;
        int petBreed = petDataController.PetData.MenkoiTypeId;
        int characEvol = (int)PetDataController.GetEvolutionTypeFromStat(item.ItemStatType);
        TendencyIcon.sprite = UiFriendUtils.PetIconFace(petBreed, characEvol);

        // Three cases. Quantity 0 becomes 1 and only that next level is shown; a negative quantity
        // rises by just one. At 10 or more, only the current quantity is shown, in the next-level
        // fields. From 1 to 9, say 3, level 3 and its bonus are shown, then an arrow, then level 4
        // and its bonus.
        if (itemQuantity >= 10 || itemQuantity <= 0) {
            if (itemQuantity <= 0) {
                itemQuantity++;
            }

            NextLevelText.text = TranslationBase.Instance.GetTranslationFor("ItemLevel", itemQuantity.ToString());
            // Skins take their bonus from the skin function, every other item type from the
            // decoration one.
            NextLevelStatText.text = "+" + (item.ItemType == ItemType.Skin ? PetDataController.GetSkinItemStatBonusForLevelForDisplay(itemQuantity)
                                                : PetDataController.GetDecorationItemStatBonusForLevelForDisplay(itemQuantity));

            CurrentLevelGo.SetActive(false);
            CaracArrow.gameObject.SetActive(false);
        } else {
            CurrentLevelGo.SetActive(true);
            CaracArrow.gameObject.SetActive(true);
            CurrentLevelText.text =
                TranslationBase.Instance.GetTranslationFor("ItemLevel", itemQuantity.ToString());
            CurrentLevelStatText.text = "+" + (item.ItemType == ItemType.Skin ? PetDataController.GetSkinItemStatBonusForLevelForDisplay(itemQuantity)
                                                     : PetDataController.GetDecorationItemStatBonusForLevelForDisplay(itemQuantity));

            int newItemQuantity = itemQuantity + 1;
            NextLevelText.text = TranslationBase.Instance.GetTranslationFor("ItemLevel", newItemQuantity.ToString());
            NextLevelStatText.text = "+" + (item.ItemType == ItemType.Skin ? PetDataController.GetSkinItemStatBonusForLevelForDisplay(newItemQuantity)
                                                 : PetDataController.GetDecorationItemStatBonusForLevelForDisplay(newItemQuantity));
        }
    }

    private void SetSkinPet(ItemInfo item) {
        bool isSkin = item.ItemType == ItemType.Skin;
        PetAnimationHandler.gameObject.SetActive(isSkin);
        ItemImage.gameObject.SetActive(!isSkin);

        if (isSkin) {
            PetAnimationHandler.SetSkin(item as SkinItemInfo);
        }
    }

    private void FormatCharac(Text field, int bonus) {
        // Positive bonuses get a + and green, negative ones keep their minus sign and turn red,
        // and zero shows / in white.
        field.text = bonus > 0 ? "+" + bonus : bonus < 0 ? bonus.ToString() : "/";
        field.color = bonus > 0 ? Color.green : bonus < 0 ? Color.red : Color.white;
    }

    private void FormatMoney(Text field, ItemInfo item) {
        var kamasInfo = item as KamasPackItemInfo;
        var gemsInfo = item as GemsPackItemInfo;

        // A kamas pack of 500 shows "500 K", a gems pack of 50 shows "50 G", and any other item
        // shows "0".
        field.text = kamasInfo != null ? kamasInfo.KamasQuantity + " K" : gemsInfo != null ? gemsInfo.GemsQuantity + " G" : "0";
    }
}
