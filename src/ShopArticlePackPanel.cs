/*
 * Rebuilds the shop's pack list each time the panel is enabled. It titles the panel with today's
 * gondola day and starts a countdown to midnight. It then adds a selectable entry for each
 * purchasable store article, and asks the server for the day's three gondola articles. Pack
 * entries are built at once; gondola slots are filled in later callbacks, each adding its button
 * and re-running the group's Init. One shared loading canvas covers the wait and is removed by the
 * first gondola reply, by an error, or by OnDisable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelnerix.Purchasing;
using Com.Pelnerix.Haapi.Swagger.Api;
using Com.Pelnerix.Haapi.Swagger.Model;
using DG.Tweening;
using IO.Swagger.Client;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

[RequireComponent(typeof(SelectionButtonGroup))]
public class ShopArticlePackPanel : MonoBehaviour {
    public RectTransform ListPack;
    public ShopArticlePack PackPrefab;
    public ShopArticlePackHeader Header;
    public Text GondolaDayTitle;
    public Text GondolaTimer;
    public ShopGondolaArticle Gondola01, Gondola02, Gondola03;

    private SelectionButtonGroup _btnGroup;
    private ShopGondolaManager _gondolaManager;
    private GameObject _waitingCanvas; 

    private ShopGondolaManager.GondolaDay _gondolaDay;
    /// <summary>
    /// Keeps the select handler added to each gondola button so the next enable can unsubscribe it
    /// first; pack buttons need no such map because their objects are destroyed on each enable.
    /// </summary>
    private readonly Dictionary<SelectionButton, Action> _gondolaSelects = new Dictionary<SelectionButton, Action>();

    private void Awake() {
        _btnGroup = GetComponent<SelectionButtonGroup>();
        _gondolaManager = GetComponentInParent<ShopGondolaManager>();
    }

    private void OnEnable() {
        foreach (Transform child in ListPack.transform) {
            Destroy(child.gameObject);
        }
        // The group is refilled from scratch: pack buttons are re-added in ToUiPack and gondola
        // buttons in the gondola callbacks, each of which calls Init again.
        _btnGroup.Buttons.Clear();

        _gondolaDay = _gondolaManager.GetDay(DateTime.Now.DayOfWeek);
        var evoText = UiIdentityHandler.GetEvolutionText(_gondolaDay.Evolution);
        var titleText = TranslationBase.Instance.GetTranslationFor("GONDOLA_DAY_TITLE", evoText);
        GondolaDayTitle.text = titleText;

        // Runs UpdateTimer at once and then every second until OnDisable cancels it.
        InvokeRepeating(nameof(UpdateTimer), 0, 1);

        InitShop();
    }

    private void OnDisable() {
        if (_waitingCanvas != null) {
            Destroy(_waitingCanvas);
        }

        _waitingCanvas = null;

        CancelInvoke(nameof(UpdateTimer));
    }

    private void UpdateTimer() {
        // Time left until midnight: at 21:15:30 this gives 02:44:30, and the hours never reach 24,
        // so the format shows no days.
        var endOfDay = DateTime.Today + TimeSpan.FromDays(1);
        var timer = endOfDay - DateTime.Now;

        GondolaTimer.text = $"{timer.Hours:00}:{timer.Minutes:00}:{timer.Seconds:00}";
        GondolaTimer.rectTransform.DOPunchScale(Vector3.one * 0.05f, 0.25f, 10);
    }

    private void InitShop() {
        _waitingCanvas = Instantiate(GameHandler.Instance.GenericLoadingCanvas);

        // With the store manager not initialized, the load stops here and the error box takes the
        // place of the loading canvas.
        if (!PelnerixIapButton.PelnerixIapButtonStoreManager.Instance.IsInitialized()) {
            LoadingErrorBox();
            return;
        }

        var articles = ShopPackManager.Instance.ShopArticles;

        // ORDER
        // Starter pack first
        // Packs with end date ascending
        // Others...
        articles.Sort(CompareShopArticleEndDate);

        // The sort above works in place on the list ShopArticles returns; entries are added in
        // that order, leaving out articles with no purchasable product.
        articles.ForEach(ToUiPack);

        // Needs at least three keys for the day; the three requests can finish in any order.
        GetHaapiGondola(Gondola01, _gondolaDay.Keys[0]);
        GetHaapiGondola(Gondola02, _gondolaDay.Keys[1]);
        GetHaapiGondola(Gondola03, _gondolaDay.Keys[2]);

        _btnGroup.Init();
    }

    /// <summary>
    /// Sort passes its first element as b. Tracing Compare(x, y): x the starter pack gives -1, so
    /// it goes first; x undated and y dated gives 1, so dated entries come first; both dated with x
    /// ending later gives 1, so earlier end dates come first.
    /// </summary>
    private static int CompareShopArticleEndDate(ShopArticle b, ShopArticle a) {
        if (a.Key == b.Key)
            return 0;

        if (a.Key == "com.pelnerix.dofuspets.starterpack")
            return 1;

        if (b.Key == "com.pelnerix.dofuspets.starterpack")
            return -1;

        if (a.Enddate == b.Enddate)
            return 0;

        if (!b.Enddate.HasValue && a.Enddate.HasValue)
            return 1;

        if (!a.Enddate.HasValue && b.Enddate.HasValue)
            return -1;

        return a.Enddate.GetValueOrDefault() < b.Enddate.GetValueOrDefault() ? 1 : -1;
    }

    private void ToUiPack(ShopArticle article) {
        var product = PelnerixIapButton.PelnerixIapButtonStoreManager.Instance.GetProduct(article.Key);

        Debug.Log($"Product for {article.Key} : {product}");

        if (product == null || !product.availableToPurchase)
            return;
        
        var ui = Instantiate(PackPrefab, ListPack.transform, false);
        ui.transform.localScale = Vector3.one;

        ui.InitWith(article, product);

        var btn = ui.GetComponent<SelectionButton>();
        // The closure captures this article and its product, so selecting the entry shows them in
        // the header along with the article's pet sprite.
        btn.OnSelect += () => {
            Header.InitWith(article, product, ShopPackManager.Instance.PetSprite(article.Key));
        };
        _btnGroup.Buttons.Add(btn);

        // Fix the layout update, else the layout might be off...
        LayoutRebuilder.ForceRebuildLayoutImmediate(ListPack);
        ListPack.gameObject.SetActive(false);
        ListPack.gameObject.SetActive(true);
    }

    private void GetHaapiGondola(ShopGondolaArticle ui, string key) {
        PelnerixApi.Instance.GetArticleByKey(
                new List<string>() { key })
            .OnSuccess(result => {
                Debug.Log($"Articles for {key} : {result.Data.Count}");

                var article = result.Data.FirstOrDefault();

                // Any reply, even one with no article, removes the canvas, so after it a failing
                // gondola request no longer shows the error box.
                Destroy(_waitingCanvas);
                _waitingCanvas = null;

                if (article == null) {
                    Debug.LogWarning($"No Haapi article for {key}");
                    return;
                }

                var product = PelnerixIapButton.PelnerixIapButtonStoreManager.Instance.GetProduct(article.Key);
                if (product == null || !product.availableToPurchase) {
                    Debug.LogWarning($"No IAP product for article {key}");
                    return;
                }

                ui.ImageBg.color = _gondolaDay.Color;

                ui.InitWith(article, product);

                var btn = ui.GetComponent<SelectionButton>();
                // The gondola buttons outlive a disable: the handler of an earlier enable is replaced.
                if (_gondolaSelects.TryGetValue(btn, out var previous))
                    btn.OnSelect -= previous;
                // The same delegate is stored and subscribed, which lets the removal above match
                // it on the next enable.
                btn.OnSelect += _gondolaSelects[btn] = () => {
                    Header.InitWith(article, product, null);
                };
                _btnGroup.Buttons.Add(btn);
                _btnGroup.Init();

                // Fix the layout update, else the layout might be off...
                ListPack.gameObject.SetActive(false);
                ListPack.gameObject.SetActive(true);
            })
            .OnError(e => LoadingErrorBox())
            .Call();
    }

    /// <summary>
    /// Shows the box at most once per load: once the loading canvas is gone, whether removed here
    /// or by a gondola reply, later calls return at the first check.
    /// </summary>
    private void LoadingErrorBox() {
        if (_waitingCanvas == null)
            return;

        if (_waitingCanvas != null) {
            Destroy(_waitingCanvas);
        }

        _waitingCanvas = null;

        var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);

        box.Message.text = TranslationBase.Instance.GetTranslationFor("LoadingError");
        box.SetDefaultButton(UiMessageBoxController.Color.Red,
            TranslationBase.Instance.GetTranslationFor("OK"), null);
        box.ScrollIn();
    }
}
