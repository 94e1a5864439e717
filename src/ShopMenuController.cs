/*
 * Switches the shop between its packs, food, treatment, customization and money tabs. Each Open
 * method marks exactly one tab button as selected (none in OpenTreatmentEmpty). It also activates
 * one of three content panels and one of three side menus. Food and treatment also fill the shared
 * article list with items of that type. Showing the shop always lands on the packs tab with a
 * fresh random promo image, and hiding it clears every tab's selection.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity adds a RectTransform if the object lacks one and keeps it from being removed.
/// </summary>
[RequireComponent(typeof (RectTransform))]
public class ShopMenuController : MonoBehaviour
{
    public Button BtnPacks;
    public Button PromoBar;
    public Button BtnFood;
    public Button BtnTreatment;
    public Button BtnCusto;
    public Button BtnMoney;

    public RectTransform MenuPromo;
    public ShopMenuCusto MenuCusto;
    public ShopMenuMoney MenuMoney;

    public Image ImgPromo;

    public RectTransform PanelPacks;
    public ShopArticleList PanelArticles;
    public ShopArticleList PanelMoney;

    private SelectionButton _selectionPacks;
    private SelectionButton _selectionFood;
    private SelectionButton _selectionTreatment;
    private SelectionButton _selectionCusto;
    private SelectionButton _selectionMoney;


    private void Awake()
    {
        // The promo bar is a second entry point to the packs tab.
        PromoBar.onClick.AddListener(OpenPacks);
        BtnPacks.onClick.AddListener(OpenPacks);
        BtnFood.onClick.AddListener(OpenFood);
        BtnTreatment.onClick.AddListener(OpenTreatment);
        // Opening the tab activates the customization menu first, then picks hats as its default
        // sub-tab on every click.
        BtnCusto.onClick.AddListener(delegate
            {
                OpenCusto();

                MenuCusto.OpenHat();
            }
            );
        // Kamas is the default money sub-tab each time the money button is clicked.
        BtnMoney.onClick.AddListener(delegate
            {
                OpenMoney();
                MenuMoney.OpenKamas();
            }
            );
    }

    private void OnEnable()
    {
        // Each time the shop is shown it lands on packs and draws a new promo sprite.
        OpenPacks();
        ImgPromo.sprite = ShopPackManager.Instance.RandomPromo();
    }

    private void OnDisable()
    {
        // Resets every tab to unselected and interactable so no highlight remains while the shop
        // is hidden.
        SelectPacks(false);
        SelectFood(false);
        SelectTreatment(false);
        SelectCusto(false);
        SelectMoney(false);
    }

    public void OpenPacks()
    {
        SelectPacks(true);
        SelectFood(false);
        SelectTreatment(false);
        SelectCusto(false);
        SelectMoney(false);
        PanelPacks.gameObject.SetActive(true);
        PanelArticles.gameObject.SetActive(false);
        PanelMoney.gameObject.SetActive(false);

        MenuPromo.gameObject.SetActive(true);
        MenuCusto.gameObject.SetActive(false);
        MenuMoney.gameObject.SetActive(false);
    }

    public void OpenFood()
    {
        SelectPacks(false);
        SelectFood(true);
        SelectTreatment(false);
        SelectCusto(false);
        SelectMoney(false);
        PanelPacks.gameObject.SetActive(false);
        PanelArticles.gameObject.SetActive(true);
        PanelMoney.gameObject.SetActive(false);

        MenuPromo.gameObject.SetActive(true);
        MenuCusto.gameObject.SetActive(false);
        MenuMoney.gameObject.SetActive(false);
        
        // Food items come from ItemManager's per-type table and go straight to the shared article
        // list.
        var items = ItemManager.Instance.ItemsInfosByType[ItemType.Food];
        PanelArticles.Open(items);
    }

    public void OpenTreatment()
    {
        SelectPacks(false);
        SelectFood(false);
        SelectTreatment(true);
        SelectCusto(false);
        SelectMoney(false);
        PanelPacks.gameObject.SetActive(false);
        PanelArticles.gameObject.SetActive(true);
        PanelMoney.gameObject.SetActive(false);

        MenuPromo.gameObject.SetActive(true);
        MenuCusto.gameObject.SetActive(false);
        MenuMoney.gameObject.SetActive(false);

        var items = ItemManager.Instance.ItemsInfosByType[ItemType.Treatment];
        PanelArticles.Open(items);
    }
    
    /// <summary>
    /// Shows the article panel with no tab highlighted and passes null instead of a list, leaving
    /// what is shown up to ShopArticleList.Open.
    /// </summary>
    public void OpenTreatmentEmpty()
    {
        SelectPacks(false);
        SelectFood(false);
        SelectTreatment(false);
        SelectCusto(false);
        SelectMoney(false);
        PanelPacks.gameObject.SetActive(false);
        PanelArticles.gameObject.SetActive(true);
        PanelMoney.gameObject.SetActive(false);

        MenuPromo.gameObject.SetActive(true);
        MenuCusto.gameObject.SetActive(false);
        MenuMoney.gameObject.SetActive(false);

        PanelArticles.Open(null);
    }

    /// <summary>
    /// Shares the article panel with food and treatment but swaps the promo menu for the
    /// customization menu; it loads no items itself, and the button listener follows it with
    /// MenuCusto.OpenHat.
    /// </summary>
    public void OpenCusto()
    {
        SelectPacks(false);
        SelectFood(false);
        SelectTreatment(false);
        SelectCusto(true);
        SelectMoney(false);
        PanelPacks.gameObject.SetActive(false);
        PanelArticles.gameObject.SetActive(true);
        PanelMoney.gameObject.SetActive(false);

        MenuPromo.gameObject.SetActive(false);
        MenuCusto.gameObject.SetActive(true);
        MenuMoney.gameObject.SetActive(false);
    }

    /// <summary>
    /// The only tab that uses PanelMoney and MenuMoney; like OpenCusto, it loads no items itself.
    /// </summary>
    public void OpenMoney()
    {
        SelectPacks(false);
        SelectFood(false);
        SelectTreatment(false);
        SelectCusto(false);
        SelectMoney(true);
        PanelPacks.gameObject.SetActive(false);
        PanelArticles.gameObject.SetActive(false);
        PanelMoney.gameObject.SetActive(true);

        MenuPromo.gameObject.SetActive(false);
        MenuCusto.gameObject.SetActive(false);
        MenuMoney.gameObject.SetActive(true);
    }

    /// <summary>
    /// Caches the SelectionButton on first use, so each tab button needs one. A selected tab is
    /// made non-interactable so it can't be clicked again. The other Select methods follow the same
    /// pattern.
    /// </summary>
    private void SelectPacks(bool selected)
    {
        if (_selectionPacks == null)
        {
            _selectionPacks = BtnPacks.GetComponent<SelectionButton>();
        }
        BtnPacks.interactable = !selected;
        _selectionPacks.SetSelected(selected);
    }

    private void SelectFood(bool selected)
    {
        if (_selectionFood == null)
        {
            _selectionFood = BtnFood.GetComponent<SelectionButton>();
        }
        BtnFood.interactable = !selected;
        _selectionFood.SetSelected(selected);
    }

    private void SelectTreatment(bool selected)
    {
        if (_selectionTreatment == null)
        {
            _selectionTreatment = BtnTreatment.GetComponent<SelectionButton>();
        }
        BtnTreatment.interactable = !selected;
        _selectionTreatment.SetSelected(selected);
    }

    private void SelectCusto(bool selected)
    {
        if (_selectionCusto == null)
        {
            _selectionCusto = BtnCusto.GetComponent<SelectionButton>();
        }
        BtnCusto.interactable = !selected;
        _selectionCusto.SetSelected(selected);
    }

    private void SelectMoney(bool selected)
    {
        if (_selectionMoney == null)
        {
            _selectionMoney = BtnMoney.GetComponent<SelectionButton>();
        }
        BtnMoney.interactable = !selected;
        _selectionMoney.SetSelected(selected);
    }
}
