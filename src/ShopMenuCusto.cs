/*
 * Runs the customization sub-tabs for hats, masks, accessories, decorations and backgrounds. Each
 * Open method highlights one sub-tab button, disables its clicks, clears the rest and sends that
 * category's items to the shared article list. Skin categories come from ItemManager's skin table
 * and are cast to ItemInfo. Decorations and backgrounds come from the general item table as they
 * are. Hiding the menu clears every highlight.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShopMenuCusto : MonoBehaviour
{
    public Button BtnHat;
    public Button BtnMask;
    public Button BtnAccessory;
    public Button BtnDeco;
    public Button BtnBg;
    public ShopArticleList List;
    private SelectionButton _selectionHat;
    private SelectionButton _selectionMask;
    private SelectionButton _selectionAccessory;
    private SelectionButton _selectionDeco;
    private SelectionButton _selectionBg;

    /// <summary>
    /// ShopMenuController activates this object before calling OpenHat, which runs Awake the first
    /// time and wires these buttons.
    /// </summary>
    private void Awake()
    {
        BtnHat.onClick.AddListener(OpenHat);
        BtnMask.onClick.AddListener(OpenMask);
        BtnAccessory.onClick.AddListener(OpenAccessory);
        BtnDeco.onClick.AddListener(OpenDeco);
        BtnBg.onClick.AddListener(OpenBg);
    }

    /// <summary>
    /// Runs whenever this menu is deactivated, for example when ShopMenuController switches away
    /// from customization, so no sub-tab stays highlighted for the next visit.
    /// </summary>
    private void OnDisable()
    {
        SelectHat(false);
        SelectMask(false);
        SelectAccessory(false);
        SelectDeco(false);
        SelectBg(false);
    }

    public void OpenHat()
    {
        SelectHat(true);
        SelectMask(false);
        SelectAccessory(false);
        SelectDeco(false);
        SelectBg(false);
        var hats = ItemManager.Instance.SkinItemsInfosByType[SkinType.HEAD];
        // Cast copies the skin entries into a new ItemInfo list; it throws InvalidCastException if
        // an entry isn't an ItemInfo.
        List.Open(hats.Cast<ItemInfo>().ToList());
    }

    public void OpenMask()
    {
        SelectHat(false);
        SelectMask(true);
        SelectAccessory(false);
        SelectDeco(false);
        SelectBg(false);
        var masks = ItemManager.Instance.SkinItemsInfosByType[SkinType.FACE];
        List.Open(masks.Cast<ItemInfo>().ToList());
    }

    public void OpenAccessory()
    {
        SelectHat(false);
        SelectMask(false);
        SelectAccessory(true);
        SelectDeco(false);
        SelectBg(false);
        var accessories = ItemManager.Instance.SkinItemsInfosByType[SkinType.ACCESSORY];
        List.Open(accessories.Cast<ItemInfo>().ToList());
    }

    public void OpenDeco()
    {
        SelectHat(false);
        SelectMask(false);
        SelectAccessory(false);
        SelectDeco(true);
        SelectBg(false);
        var decos = ItemManager.Instance.ItemsInfosByType[ItemType.Decoration];
        // Decorations are already ItemInfo entries in the general table, so the stored collection
        // is passed as is, without building a new list.
        List.Open(decos);
    }

    public void OpenBg()
    {
        SelectHat(false);
        SelectMask(false);
        SelectAccessory(false);
        SelectDeco(false);
        SelectBg(true);
        var bgs = ItemManager.Instance.ItemsInfosByType[ItemType.Background];
        List.Open(bgs);
    }

    /// <summary>
    /// Fetches the SelectionButton lazily on first call and caches it. A selected sub-tab is made
    /// non-interactable, and the four other Select methods work the same way.
    /// </summary>
    private void SelectHat(bool selected)
    {
        if (_selectionHat == null)
        {
            _selectionHat = BtnHat.GetComponent<SelectionButton>();
        }
        BtnHat.interactable = !selected;
        _selectionHat.SetSelected(selected);
    }

    private void SelectMask(bool selected)
    {
        if (_selectionMask == null)
        {
            _selectionMask = BtnMask.GetComponent<SelectionButton>();
        }
        BtnMask.interactable = !selected;
        _selectionMask.SetSelected(selected);
    }

    private void SelectAccessory(bool selected)
    {
        if (_selectionAccessory == null)
        {
            _selectionAccessory = BtnAccessory.GetComponent<SelectionButton>();
        }
        BtnAccessory.interactable = !selected;
        _selectionAccessory.SetSelected(selected);
    }

    private void SelectDeco(bool selected)
    {
        if (_selectionDeco == null)
        {
            _selectionDeco = BtnDeco.GetComponent<SelectionButton>();
        }
        BtnDeco.interactable = !selected;
        _selectionDeco.SetSelected(selected);
    }
    protected void SelectBg(bool selected)
    {
        if (_selectionBg == null)
        {
            _selectionBg = BtnBg.GetComponent<SelectionButton>();
        }
        BtnBg.interactable = !selected;
        _selectionBg.SetSelected(selected);
    }
}
