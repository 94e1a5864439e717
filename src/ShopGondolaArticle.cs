/*
 * Shows one gondola offer. InitWith gives the buy button its article and product id and writes the
 * store's localized price into both price texts. It then replaces the item icons with one Image
 * per known DofusPetsItem action in the article's references. Selecting the slot turns its border
 * white and shows the buy button; deselecting restores the border color and hides it.
 */
using System.Linq;
using Pelnerix.Purchasing;
using Com.Pelnerix.Haapi.Swagger.Model;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopGondolaArticle : MonoBehaviour {
    public Image ImageBorder;
    public Image ImageBg;
    public RectTransform ImgItemContainer;
    public Text TxtPrice;
    public PelnerixIapButton BtnBuy;
    public Text TxtBuyPrice;

    private readonly Color _baseColor = new Color32(59, 26, 19, 255);
    private readonly Color _bgColor = new Color32(122, 163, 0, 255);

    private void Awake() {
        var select = GetComponent<SelectionButton>();
        select.OnSelect += () => {
            ImageBorder.color = Color.white;
            BtnBuy.gameObject.SetActive(true);
        };
        select.OnDeSelect += () => {
            ImageBorder.color = _baseColor;
            BtnBuy.gameObject.SetActive(false);
        };
    }

    public void InitWith(ShopArticle article, Product product) {
        ImageBg.color = _bgColor;

        BtnBuy.Article = article;
        BtnBuy.ProductId = product.definition.id;

        TxtPrice.text = product.metadata.localizedPriceString;
        TxtBuyPrice.text = product.metadata.localizedPriceString;

        // Destroy is deferred to the end of the frame, so the old icons still exist alongside the
        // new ones until then.
        foreach (Transform child in ImgItemContainer) {
            Destroy(child.gameObject);
        }

        article.References.ForEach(r => {
            r.ReferenceGameaction.Definition.Actions
                .Where(a => a.Type == "DofusPetsItem")
                .ToList()
                .ForEach(a => {
                    // An action without an item id becomes 0, which is then looked up like any
                    // other id and skipped if unknown.
                    int itemId = (int)a.ItemId.GetValueOrDefault();
                    if (!ItemManager.Instance.ItemsInfos.ContainsKey(itemId)) {
                        return;
                    }

                    ItemInfo info = ItemManager.Instance.ItemsInfos[itemId];
                    var itemImageGo = new GameObject($"item_{itemId}");
                    var itemImage = itemImageGo.AddComponent<Image>();
                    // Assigning parent keeps the world position, so local position and scale are
                    // reset right after.
                    itemImage.rectTransform.parent = ImgItemContainer;
                    itemImage.rectTransform.localPosition = Vector3.zero;
                    itemImage.rectTransform.localScale = Vector3.one;
                    itemImage.sprite = info.Icon;
                    itemImage.preserveAspect = true;
                });
        });
    }
}
