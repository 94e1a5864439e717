/*
 * Fills one shop tile from an ItemInfo: icon, price, currency icon and background colour, plus
 * either an owned-quantity badge or, for items whose quantity is a level, a tinted pet face and
 * level text. While enabled, the tile rebuilds itself through Init whenever the inventory reports
 * a change to its own item.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DofusPetShop {
    public class ShopArticle : BaseShopArticle {
        public Image BorderColor;
        public Image BackgroundColor;
        public Image ItemImage;
        public Image ImgQty;
        public Text TxtQty;
        public Image CurrencyImage;
        public Text CurrencyText;
        public GameObject TendencyParent;
        public Image TendencyIcon;
        public Image TendencyBg;
        public Text LevelText;

        /// <summary>
        /// Background colour of a selected tile; unselected tiles go back to ColorKama or ColorGem
        /// according to the item's currency.
        /// </summary>
        private static readonly Color ColorSelected = new Color32(0x4D, 0xC2, 0xDC, 0xFF);

        private static readonly Color ColorKama = new Color32(0x88, 0xAA, 0x25, 0xFF);
        private static readonly Color ColorGem = new Color32(0xE6, 0xB1, 0x2A, 0xFF);
        private static readonly Color ColorBorderSelected = Color.white;
        private static readonly Color ColorBorderNone = new Color32(59, 26, 19, 255);

        public override void Init(ItemInfo info) {
            Item = info;
            ItemImage.sprite = Item.Icon;
            CurrencyText.text = Item.Price.ToString();
            CurrencyImage.sprite = Item.IsSoftPrice() ? IconKama : IconGem;
            BorderColor.color = ColorBorderNone;
            BackgroundColor.color = Item.IsSoftPrice() ? ColorKama : ColorGem;
            // Owned quantity of this item; for level items it is shown as the level text instead
            // of a badge.
            int count = Inventory.Instance.GetItemQuantity(info.ItemId);

            var isLevelItem = info.QuantityIslevel();
            TendencyParent.SetActive(isLevelItem);
            if(isLevelItem) {
                // The face combines the current pet's type with the evolution type mapped from the
                // item's stat, so it follows the active pet.
                var petType = GameHandler.Instance.PetDataController.PetData.MenkoiTypeId;
                var evolType = (int)PetDataController.GetEvolutionTypeFromStat(info.ItemStatType);
                TendencyIcon.sprite = UiFriendUtils.PetIconFace(petType, evolType);
                TendencyBg.color = UiFriendUtils.EvolutionColor(evolType);
                LevelText.text = TranslationBase.Instance.GetTranslationFor("ItemLevel", count.ToString());
                ImgQty.gameObject.SetActive(false);
            } else {
                // The badge shows only when something is owned: count 0 hides it, count 3 shows
                // "3".
                ImgQty.gameObject.SetActive(count > 0);
                TxtQty.text = count.ToString();
            }
        }

        private void OnEnable() {
            Inventory.Instance.OnQuantityChanged += QuantityChanged;
        }

        private void OnDisable() {
            Inventory.Instance.OnQuantityChanged -= QuantityChanged;
        }

        /// <summary>
        /// Changes to other items are ignored; for this item the info is re-read from the changed
        /// Item and Init runs again.
        /// </summary>
        private void QuantityChanged(Item item) {
            if (item.ItemId != Item.ItemId) return;
            Init(item.GetItemInfo());
        }

        public override void Select(bool selected) {
            BorderColor.color = selected ? ColorBorderSelected : ColorBorderNone;
            BackgroundColor.color = selected ? ColorSelected : Item.IsSoftPrice() ? ColorKama : ColorGem;
        }
    }
}
