/*
 * Fills the header of a pack offer: pet picture, title, one line per granted item and the store
 * price. The picture comes from the given sprite or from the item of the first action of the first
 * reference. Each line holds the item's translated name, its type for level items, and a quantity
 * or level suffix.
 */
using System;
using System.Linq;
using Com.Pelnerix.Haapi.Swagger.Model;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopArticlePackHeader : MonoBehaviour {
    public Image Pet;
    public Text Title;
    public Text Desc;
    public Text Currency;
    public Text Price;

    public void InitWith(ShopArticle article, Product product, Sprite petSprite = null) {
        if (petSprite != null) {
            Pet.sprite = petSprite;
        } else {
            // Without a sprite, the article needs at least one reference with an action whose item
            // id is in ItemsInfos; a missing item id becomes 0.
            var petId = (int)article.References.First().ReferenceGameaction.Definition.Actions.First().ItemId.GetValueOrDefault();
            var item = ItemManager.Instance.ItemsInfos[petId];
            Pet.sprite = item.Icon;
        }
        Title.text = article.Name;
        var contentText = string.Empty;
        article.References.ForEach(r => {
            r.ReferenceGameaction.Definition.Actions.Where(a => a.Type == "DofusPetsItem").ToList().ForEach(a => {
                int itemId = (int)a.ItemId.GetValueOrDefault();
                // Items unknown to ItemManager are left out of the text.
                if (!ItemManager.Instance.ItemsInfos.ContainsKey(itemId))
                    return;
                var itemInfo = ItemManager.Instance.ItemsInfos[itemId];
                long? itemQty = a.Quantity;
                // A non-level item with quantity 3 gets " x3", and with quantity 1 or none it gets
                // nothing. A level item gets the translated level text. Gems and kamas packs then
                // add their amount, e.g. " (500)".
                var quantity = (itemQty > 1 || itemInfo.QuantityIslevel() ? " " + (itemInfo.QuantityIslevel() ? TranslationBase.Instance.GetTranslationFor("ItemLevel", itemQty.ToString()) : "x" + itemQty) : string.Empty)
                    + (itemInfo.ItemType == ItemType.GemsPack ? " (" + ((GemsPackItemInfo)itemInfo).GemsQuantity.ToString() + ")" : itemInfo.ItemType == ItemType.KamasPack ? " (" + ((KamasPackItemInfo)itemInfo).KamasQuantity.ToString() + ")" : string.Empty);
                var typeNames = itemInfo.QuantityIslevel() ? " (" + GetTypeNameFromBonus(itemInfo.ItemStatType) + ") " : string.Empty;
                contentText += itemInfo.GetTranslatedName() + typeNames + quantity;
                contentText += "\n";
            });
        });
        Desc.text = contentText;

        Currency.text = product.metadata.isoCurrencyCode;
        // "n2" formats with two decimals and the current culture's group separators, e.g. 1234.5
        // becomes 1,234.50 in an English culture.
        Price.text = product.metadata.localizedPrice.ToString("n2");
    }

    private string GetTypeNameFromBonus(ItemStatType statType) {
        switch(statType) {
            case ItemStatType.DirtinessBonus:
                return TranslationBase.Instance.GetTranslationFor("IDENTITY_DIRTY");
            case ItemStatType.MaliceBonus:
                return TranslationBase.Instance.GetTranslationFor("IDENTITY_BRAK");
            case ItemStatType.WeightBonus:
                return TranslationBase.Instance.GetTranslationFor("IDENTITY_FAT");
            case ItemStatType.KindnessBonus:
                return TranslationBase.Instance.GetTranslationFor("IDENTITY_BONTA");
            case ItemStatType.BeautyBonus:
                return TranslationBase.Instance.GetTranslationFor("IDENTITY_CHARMING");
            case ItemStatType.MeasuredBonus:
                return TranslationBase.Instance.GetTranslationFor("IDENTITY_NEUTRAL");
            // Unlisted stat types fall through, together with the three cases below, to the NONE
            // translation.
            default:
            case ItemStatType.NoStat:
            case ItemStatType.InventoryExtentionBonus:
            case ItemStatType.PetDurationBonus:
                return TranslationBase.Instance.GetTranslationFor("NONE");
        }
    }
}
