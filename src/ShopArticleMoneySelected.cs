/*
 * Selected-article panel for currency packs. For real-money items it asks the shop API for the
 * store article by key. On success it turns the buy button into an in-app purchase button bound to
 * that article; other items use the base buy flow.
 */
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Haapi.Swagger.Api;
using Com.Pelnerix.Haapi.Swagger.Model;
using DG.Tweening;
using Pelnerix.Purchasing;
using UnityEngine;
using UnityEngine.UI;

public class ShopArticleMoneySelected : BaseShopArticleSelected {
    public Image ItemImage;

    public override void Init(ItemInfo info) {
        Item = info;
        ItemImage.sprite = Item.Icon;
        if (!Item.IsRealCurrencyPrice())
            return;
        GetHaapiArticle();
    }

    private void GetHaapiArticle() {
        PelnerixApi.Instance.GetArticleByKey(new List<string> { Item.StoreKey })
            .OnSuccess(InitializeIapButton)
            .Call();
    }

    /// <summary>
    /// If the API returns no article, the button keeps its listeners. Otherwise they are removed
    /// before the purchase component is added, with the article key as its product id.
    /// </summary>
    private void InitializeIapButton(RShopApi<List<ShopArticle>> result) {
        var article = result.Data.FirstOrDefault();
        if (article == null)
            return;
        BuyButton.onClick.RemoveAllListeners();
        var iapButton = BuyButton.gameObject.AddComponent<PelnerixIapButton>();
        iapButton.Article = article;
        iapButton.ProductId = article.Key;
    }

    private void OnEnable() {
        transform.DOPunchScale(Vector3.one * 0.1f, 0.3f);
    }

    protected override void OnExecuteBuy() {
        // Real-money items skip the regular buy here; ClickBuy plays the buy animation of the others.
        if (Item.IsRealCurrencyPrice())
            return;
        base.OnExecuteBuy();
    }

    public void FinaliseBuy() {
        StartCoroutine(PlayBuyAnim());
    }
}
