/*
 * Looks up a shop article by its product key. If the store has a purchasable product for it, the
 * dialog shows the article's name and wires it to the button's IAP component as a promotional
 * purchase. The dialog destroys itself after a successful purchase.
 */
using System.Collections.Generic;
using System.Linq;
using static Pelnerix.Purchasing.PelnerixIapButton;
using Com.Pelnerix.Haapi.Swagger.Api;
using Com.Pelnerix.Haapi.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class PromotionalGiftDialog : MonoBehaviour
{
    public Button RecieveButton;
    public Text DescText;

    public void InitIAP(string productId)
    {
        GetHaapiArticle(productId);
    }

    void GetHaapiArticle(string productId)
    {
        PelnerixApi.Instance.GetArticleByKey(new List<string>()
        {
            productId
        })
        .OnSuccess(InitializeIapButton)
            .Call();
    }

    void InitializeIapButton(RShopApi<List<ShopArticle>> result)
    {
        // Only the first returned article is used; an empty result leaves the dialog unchanged and
        // logs no warning.
        ShopArticle shopArticle = result.Data.FirstOrDefault();
        if (null == shopArticle)
        {
            return;
        }

        var productId = shopArticle.Key;
        var product = PelnerixIapButtonStoreManager.Instance.GetProduct(productId);
        // A missing or unavailable store product logs a warning and leaves the button
        // unconfigured.
        if (null == product || !product.availableToPurchase)
        {
            Debug.LogWarning("No IAP product for article " + productId);
            return;
        }

        DescText.text = shopArticle.Name;
        Pelnerix.Purchasing.PelnerixIapButton iapButton = RecieveButton.gameObject.GetComponent<Pelnerix.Purchasing.PelnerixIapButton>();
        iapButton.OnPurchaseSuccess = OnPurchaseSuccess;
        iapButton.Article = shopArticle;
        iapButton.ProductId = productId;
        iapButton.PromotionalButton = true;
    }

    private void OnPurchaseSuccess()
    {
        Destroy(this.gameObject);
    }
}
