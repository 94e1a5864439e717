/*
 * Card for one store pack. InitWith binds a shop article and its store product to the card and its
 * purchase button. Update counts down the time left on the offer and refreshes the text about once
 * a second. The purchase button is shown on select and hidden on deselect.
 */
using System;
using Pelnerix.Purchasing;
using Com.Pelnerix.Haapi.Swagger.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

[RequireComponent(typeof(SelectionButton))]
public class ShopArticlePack : MonoBehaviour {
    public Image Image;
    public Text Name;
    public Text Price;
    public Text RemainingTime;
    public PelnerixIapButton BuyButton;
    public GameObject PromoGameObject;

    [HideInInspector]
    public ShopArticle ShopArticle;
    [HideInInspector]
    public Product Product;

    private static int _currentSiblingIndex;

    private void Awake() {
        var selectionButton = GetComponent<SelectionButton>();
        selectionButton.OnSelect += () => { BuyButton.gameObject.SetActive(true); };
        selectionButton.OnDeSelect += () => { BuyButton.gameObject.SetActive(false); };
    }

    public void InitWith(ShopArticle article, Product product) {
        ShopArticle = article;
        BuyButton.Article = ShopArticle;
        Product = product;
        BuyButton.ProductId = product.definition.id;
        Image.sprite = ShopPackManager.Instance.BigSprite(article.Key);
        Name.text = article.Name;
        Price.text = product.metadata.localizedPriceString;
        RemainingTime.text = string.Empty;
        var beginPromo = new DateTime(2018, 9, 5);
        var endPromo = new DateTime(2018, 9, 13);
        // The promo badge shows only for one pack key, and only while local time lies strictly
        // between the two bounds.
        var isPromoPeriod = article.Key == "com.pelnerix.dofuspets.masterpack2" && DateTime.Now > beginPromo && DateTime.Now < endPromo;
        PromoGameObject.SetActive(isPromoPeriod);
    }

    public static int StarterDuration = 604800;

    private float _duration = 1.0f;

    private void Update() {
        // Seconds left. For the starter pack key this is StarterDuration minus the seconds since
        // the user was created, so an account created 1000 seconds ago gives StarterDuration -
        // 1000. Other packs use the seconds until Enddate, or 0 without one.
        var duration =
            ShopArticle.Key == "com.pelnerix.dofuspets.starterpack" ? StarterDuration - (int)(DateTime.Now - User.Instance.CreationDate).TotalSeconds :
            ShopArticle.Enddate.HasValue ? (ShopArticle.Enddate.Value - DateTime.Now).TotalSeconds : 0.0;
        // After time runs out the text keeps its last value, which is empty if it was never
        // refreshed.
        if (duration <= 0.0) return;
        _duration -= Time.deltaTime;
        if (_duration >= 0f) return;
        _duration = 1.0f;
        var t = TimeSpan.FromSeconds(duration);
        RemainingTime.text = TranslationBase.Instance.GetTranslationFor("FormatedDayHourMinuteSecond", t.Days, t.Hours, t.Minutes, t.Seconds);
        RemainingTime.transform.DOPunchScale(Vector3.one * 0.05f, 0.25f);
    }
}
