using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's item menu: one tab per kind of item the pet can use; the list shows the inventory's
/// items of the chosen kind.
/// </summary>
public class ItemMenu : MonoBehaviour
{
    public ItemMenuList MenuList;

    public Button FoodTab;
    public Button TreatmentTab;
    public Button SkinTab;
    public Button DecorationTab;
    public Button BackgroundTab;

    private void Awake()
    {
        FoodTab.onClick.AddListener(() => ShowType(ItemType.Food));
        TreatmentTab.onClick.AddListener(() => ShowType(ItemType.Treatment));
        SkinTab.onClick.AddListener(() => ShowType(ItemType.Skin));
        DecorationTab.onClick.AddListener(() => ShowType(ItemType.Decoration));
        BackgroundTab.onClick.AddListener(() => ShowType(ItemType.Background));
    }

    public void ShowType(ItemType type)
    {
        MenuList.ItemType = type;
        MenuList.Sort();
    }

    /// <summary>
    /// Opens the item's tab and marks the item (the pet's wish), when the inventory holds it.
    /// </summary>
    public void JumpTo(ItemInfo itemInfo)
    {
        ShowType(itemInfo.ItemType);
        MenuList.Select(itemInfo.ItemId);
    }
}
