/*
 * Switches the money menu between kamas packs and gems packs, highlighting the chosen button and
 * sending that pack type's items to the shared article list. Hiding the menu clears both
 * highlights.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShopMenuMoney : MonoBehaviour
{
    public Button BtnKamas;
    public Button BtnGems;

    public ShopArticleList List;
    private SelectionButton _selectionKamas;
    private SelectionButton _selectionGems;

    private void Awake()
    {
        BtnKamas.onClick.AddListener(OpenKamas);
        BtnGems.onClick.AddListener(OpenGems);
    }

    private void OnDisable()
    {
        SelectKamas(false);
        SelectGems(false);
    }

    public void OpenKamas()
    {
        SelectKamas(true);
        SelectGems(false);
        // Only packs whose MustDisplayOnShop returns true are listed; ToList builds a new list, so
        // the item manager's collection is left untouched.
        var kamas = ItemManager.Instance.ItemsInfosByType[ItemType.KamasPack].Where(i => i.MustDisplayOnShop()).ToList();
        List.Open(kamas);
    }

    public void OpenGems()
    {
        SelectKamas(false);
        SelectGems(true);
        var gems = ItemManager.Instance.ItemsInfosByType[ItemType.GemsPack].Where(i => i.MustDisplayOnShop()).ToList();
        List.Open(gems);
    }

    /// <summary>
    /// Caches the button's SelectionButton on first call; a selected button turns non-interactable,
    /// as in SelectGems.
    /// </summary>
    private void SelectKamas(bool selected)
    {
        if (_selectionKamas == null)
        {
            _selectionKamas = BtnKamas.GetComponent<SelectionButton>();
        }
        BtnKamas.interactable = !selected;
        _selectionKamas.SetSelected(selected);
    }

    private void SelectGems(bool selected)
    {
        if (_selectionGems == null)
        {
            _selectionGems = BtnGems.GetComponent<SelectionButton>();
        }
        BtnGems.interactable = !selected;
        _selectionGems.SetSelected(selected);
    }
}
