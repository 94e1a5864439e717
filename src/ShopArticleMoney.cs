/*
 * Shop tile for kamas and gems packs. It shows the pack amount and shop icon, then either the
 * store's localised price for real-money items or the in-game price with its currency icon.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopArticleMoney : BaseShopArticle {
    public Image BorderColor;
    public Image ItemImage;
    public Text MoneyQtyText;
    public Image CurrencyImage;
    public Text CurrencyText;

    [Header("Real")]
    public GameObject RealCurrencyPanel;
    public GameObject FakeCurrencyPanel;
    public Text RealCurrencyLabel;

    private static readonly Color ColorBorderSelected = Color.white;
    private static readonly Color ColorBorderNone = new Color32(59, 26, 19, 255);

    public override void Init(ItemInfo info) {
        Item = info;
        var k = Item as KamasPackItemInfo;
        var g = Item as GemsPackItemInfo;
        // Kamas packs show e.g. "500 K", gems packs "500 G", and any other item "0".
        MoneyQtyText.text = k != null ? k.KamasQuantity + " K" : g != null ? g.GemsQuantity + " G" : "0";
        ItemImage.sprite = k != null ? k.ShopIcon : 
            g != null ? g.ShopIcon : Item.Icon;

        if (Item.IsRealCurrencyPrice()) {
            // If the store is not initialised yet, both panels and the label keep their previous
            // state.
            if (Pelnerix.Purchasing.PelnerixIapButton.PelnerixIapButtonStoreManager.Instance.IsInitialized()) {
                Product product = Pelnerix.Purchasing.PelnerixIapButton.PelnerixIapButtonStoreManager.Instance.GetProduct(info.StoreKey);
                ProductMetadata productGoogleStoreMetadata = product.metadata;
                // The label is the localised price followed by the ISO currency code from the
                // store product's metadata.
                RealCurrencyLabel.text = productGoogleStoreMetadata.localizedPrice + " " + productGoogleStoreMetadata.isoCurrencyCode;
                FakeCurrencyPanel.SetActive(false);
                RealCurrencyPanel.SetActive(true);
            }
        } else {
            FakeCurrencyPanel.SetActive(true);
            RealCurrencyPanel.SetActive(false);
            CurrencyText.text = Item.Price.ToString();
            CurrencyImage.sprite = Item.IsSoftPrice() ? IconKama : IconGem;
        }
        // Every Init leaves the border in the unselected colour.
        BorderColor.color = ColorBorderNone;
    }

    public override void Select(bool selected) {
        BorderColor.color = selected ? ColorBorderSelected : ColorBorderNone;
    }
}
