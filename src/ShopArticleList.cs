/*
 * Builds the scrollable list of shop tiles and keeps one tile selected and mirrored in the header.
 * A click or Select(ItemInfo) selects a tile and starts Highlight. Once scrolling has stopped,
 * Highlight lays a selected-article overlay over the tile if one more unit can still be added to
 * the inventory. Any scroll movement removes the overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pelnerix.OMG.Audio;
using Newtonsoft.Json.Utilities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopArticleList : MonoBehaviour {
    public BaseShopArticle ArticlePrefab;
    public BaseShopArticleSelected ArticleSelectedPrefab;
    public ScrollRect ArticleScroll;
    public RectTransform ArticleList;
    public ShopHeader Header;
    private BaseShopArticle _selectArticle;
    private BaseShopArticleSelected _highlightArticle;

    private void Awake() {
        // Any change of scroll position, including the one ScrollTo makes, destroys the overlay,
        // because it was placed at a fixed world position over the tile.
        ArticleScroll.onValueChanged.AddListener(v => {
            ClearHighlight();
        });
    }

    private void OnEnable() {
        Inventory.Instance.OnQuantityChanged += InventoryQtyChanged;
    }

    private void OnDisable() {
        Inventory.Instance.OnQuantityChanged -= InventoryQtyChanged;
    }

    private void InventoryQtyChanged(Item item) {
        if (_highlightArticle == null) return;
        if (item.ItemId != _highlightArticle.Item.ItemId) return;
        Header.Display(_selectArticle);
        // The overlay stays while at least one more unit fits; otherwise it is removed.
        if (Inventory.Instance.CanAddItem(item.ItemId, 1)) return;
        ClearHighlight();
    }

    public void Open(List<ItemInfo> items) {
        ClearArticles();
        if (items == null)
            return;
        // Sorts the caller's list in place before filtering, so the first selected tile is the
        // first displayable item in sort order.
        items.Sort((i1, i2) => { return i1.CompareTo(i2); });
        var articles = items.Where(info => info.MustDisplayOnShop()).Select(AddToList).ToList();
        if (articles.IsNotEmpty())
            Select(articles.First());
    }

    private BaseShopArticle AddToList(ItemInfo info) {
        var article = Instantiate(ArticlePrefab, ArticleList.transform, false);
        article.transform.localScale = Vector3.one;
        article.Init(info);
        article.OnClick = () => {
            Select(article);
            StartCoroutine(Highlight());
        };
        return article;
    }

    public void Select(ItemInfo item) {
        // Searches only children that carry the tile ShopArticle component; an item with no such
        // tile is ignored.
        var article = ArticleList.GetComponentsInChildren<DofusPetShop.ShopArticle>().FirstOrDefault(a => a.Item.ItemId == item.ItemId);
        if (article == null)
            return;
        Select(article);
        StartCoroutine(ScrollTo(item));
        StartCoroutine(Highlight());
    }

    private void Select(BaseShopArticle article) {
        ClearHighlight();
        ClearSelected();
        AudioManager.Play("event:/GUI/GUI_PanelAdd");
        _selectArticle = article;
        _selectArticle.Select(true);
        Header.Display(_selectArticle);
    }

    public IEnumerator ScrollTo(ItemInfo item) {
        // Waits a frame so that children destroyed by ClearArticles, whose removal is deferred to
        // the end of the frame, no longer count in the index.
        yield return null;
        var articles = ArticleList.GetComponentsInChildren<DofusPetShop.ShopArticle>();
        var idx = articles.IndexOf(a => a.Item.ItemId == item.ItemId);
        var scroll = ArticleScroll.GetComponent<ScrollRect>();
        // Assumes five tiles per row. Index 12 is row 2, and with a Step of 0.1 that gives 1 - 0.2
        // = 0.8. Index -1 floors to row -1 and clamps to 1, the top.
        var position = 1 - Mathf.Floor(idx / 5f) * Step();
        scroll.verticalNormalizedPosition = Mathf.Clamp(position, 0f, 1f);
    }

    private float Step() {
        var viewHeight = ArticleList.rect.height;
        var scrollHeight = ArticleScroll.GetComponent<RectTransform>().rect.height;
        var itemHeight = ArticleList.childCount > 0 ? ArticleList.GetChild(0).GetComponent<RectTransform>().rect.height : 0;
        var height = viewHeight - scrollHeight;
        // Share of the scrollable range covered by one tile's height: a content height of 1000, a
        // scroll rect height of 600 and a tile height of 100 give 0.25. The result is 0 with no
        // scrollable range or no tiles.
        return height != 0 ? itemHeight / height : 0;
    }

    private IEnumerator Highlight() {
        if (!Inventory.Instance.CanAddItem(_selectArticle.Item.ItemId, 1))
            yield break;
        yield return null;
        var scroll = ArticleScroll.GetComponent<ScrollRect>();
        // Waits a frame and then for vertical momentum to end, so that the overlay is placed over
        // the settled list.
        yield return new WaitUntil(() => Mathf.Approximately(scroll.velocity.y, 0f));
        ClearHighlight();
        _highlightArticle = Instantiate(ArticleSelectedPrefab, ArticleScroll.transform, false);
        _highlightArticle.transform.localScale = _highlightArticle.transform.localScale * 0.9f;
        _highlightArticle.transform.position = _selectArticle.transform.position;
        _highlightArticle.Init(_selectArticle.Item);
    }

    private void ClearHighlight() {
        if (_highlightArticle != null) {
            Destroy(_highlightArticle.gameObject);
        }
    }

    private void ClearSelected() {
        if (_selectArticle != null) {
            _selectArticle.Select(false);
        }
    }

    private void ClearArticles() {
        foreach (Transform child in ArticleList) {
            Destroy(child.gameObject);
        }
    }
}
