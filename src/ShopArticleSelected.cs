/*
 * Shows the shop's selected item: its icon, and its price with a kama or gem sprite depending on
 * IsSoftPrice. Level items get a level readout with a tendency icon, and other items an
 * owned-quantity badge. While enabled, it rebuilds itself whenever the inventory reports a change
 * to this item's quantity.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopArticleSelected : BaseShopArticleSelected {
    public Image ItemImage;
    public Image ImgQty;
    public Text TxtQty;
    public GameObject TendencyParent;
    public Image TendencyIcon;
    public Image TendencyBg;
    public Text LevelText;
    public Image CurrencyImage;
    public Text CurrencyText;

    public override void Init(ItemInfo info) {
        Item = info;

        ItemImage.sprite = Item.Icon;

        int itemQuantity = Inventory.Instance.GetItemQuantity(info.ItemId);
        CurrencyText.text = Item.Price.ToString();
        CurrencyImage.sprite = Item.IsSoftPrice() ? CommonResources.Instance.KamaSprite : CommonResources.Instance.GemSprite;

        // For level items the owned quantity is displayed as the level, so quantity 3 becomes the
        // ItemLevel text for 3, and the quantity badge is hidden.
        bool isLevelItem = info.QuantityIslevel();
        TendencyParent.SetActive(isLevelItem);
        if (isLevelItem) {
            PetDataController petDataController = GameHandler.Instance.PetDataController;
            var itemStatType = info.ItemStatType;
            int petBreed = petDataController.PetData.MenkoiTypeId;
            int characEvol = (int)PetDataController.GetEvolutionTypeFromStat(itemStatType);
            TendencyIcon.sprite = UiFriendUtils.PetIconFace(petBreed, characEvol);
            TendencyBg.color = UiFriendUtils.EvolutionColor(characEvol);
            LevelText.text = TranslationBase.Instance.GetTranslationFor("ItemLevel", itemQuantity.ToString());
            ImgQty.gameObject.SetActive(false);
        }
        else
        {
            ImgQty.gameObject.SetActive(itemQuantity > 0);
            TxtQty.text = itemQuantity.ToString();
        }
    }

    private void OnEnable() {
        // Subscribed here and removed in OnDisable, so a hidden panel gets no inventory updates.
        Inventory.Instance.OnQuantityChanged += QuantityChanged;
        transform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 10, 1f);
    }

    private void OnDisable() {
        Inventory.Instance.OnQuantityChanged -= QuantityChanged;
    }

    private void QuantityChanged(Item item) {
        // Changes to other items are ignored; a match re-runs Init with fresh info so price, badge
        // and level all update.
        if (item.ItemId != Item.ItemId)
            return;

        Init(item.GetItemInfo());
    }
}
