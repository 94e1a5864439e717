/*
 * Builds one button per owned item of ItemType from ItemManager's catalogue. The whole list is
 * rebuilt on enable, on every inventory quantity change and after each use. Entries are built in
 * code, and their names let Select find an entry by item id to play a punch-scale tween. Use
 * dispatches on the item's type to the pet or to the room and always ends with a rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The items of one kind in the inventory, a button each (named "item_{id}", text "name xN");
/// a tap uses the item on the pet.
/// </summary>
public class ItemMenuList : MonoBehaviour
{
    public ItemType ItemType = ItemType.Food;

    private readonly List<GameObject> _entries = new List<GameObject>();

    private void OnEnable()
    {
        // The list is subscribed only while enabled, so a hidden list is not rebuilt; OnDisable
        // removes the same handler.
        Inventory.Instance.OnQuantityChanged += OnQuantityChanged;
        Sort();
    }

    private void OnDisable()
    {
        Inventory.Instance.OnQuantityChanged -= OnQuantityChanged;
    }

    private void OnQuantityChanged(Item item)
    {
        Sort();
    }

    /// <summary>
    /// Rebuilds the list from the inventory, cheapest first.
    /// </summary>
    public void Sort()
    {
        // Old entries are destroyed first, so a missing catalogue or type leaves the list empty
        // rather than stale.
        _entries.ForEach(Destroy);
        _entries.Clear();
        if (ItemManager.Instance == null || !ItemManager.Instance.ItemsInfosByType.ContainsKey(ItemType))
        {
            return;
        }
        // Items with a quantity of 0 get no entry.
        List<ItemInfo> infos = ItemManager.Instance.ItemsInfosByType[ItemType]
            .Where(info => Inventory.Instance.GetItemQuantity(info.ItemId) > 0)
            .ToList();
        // List.Sort with no comparer uses ItemInfo's own default comparison, so the order is
        // defined there.
        infos.Sort();
        foreach (ItemInfo info in infos)
        {
            _entries.Add(CreateEntry(info));
        }
    }

    private GameObject CreateEntry(ItemInfo info)
    {
        GameObject entry = new GameObject("item_" + info.ItemId);
        entry.transform.SetParent(transform, false);
        Button button = entry.AddComponent<Button>();
        GameObject label = new GameObject("Text");
        label.transform.SetParent(entry.transform, false);
        Text text = label.AddComponent<Text>();
        // A trailing star marks an item in use, as in "name x2 *".
        text.text = info.GetTranslatedName() + " x" + Inventory.Instance.GetItemQuantity(info.ItemId) + (IsInUse(info) ? " *" : string.Empty);
        button.onClick.AddListener(() => Use(info));
        return entry;
    }

    /// <summary>
    /// An equipped skin, a placed decoration or the background shown.
    /// </summary>
    private static bool IsInUse(ItemInfo info)
    {
        PetDataController data = GameHandler.Instance.PetDataController;
        if (data.PetData == null)
        {
            return false;
        }
        switch (info.ItemType)
        {
            case ItemType.Skin:
                return data.IsSkinEquiped(info.ItemId);
            case ItemType.Decoration:
                // A decoration also counts as in use when it is the pet's PooItemId.
                return data.CountEquipedDecorations(info.ItemId) > 0 || data.PetData.PooItemId == info.ItemId;
            case ItemType.Background:
                return data.PetData.Background == info.ItemId;
        }
        return false;
    }

    public void Select(int itemId)
    {
        // The lookup matches the name given in CreateEntry, so both must use the same pattern.
        GameObject entry = _entries.FirstOrDefault(e => e.name == "item_" + itemId);
        if (entry != null)
        {
            entry.transform.DOPunchScale(Vector3.one * 0.2f, 0.5f);
        }
    }

    /// <summary>
    /// Food feeds, a treatment heals, a skin is put on or taken off, a decoration or background
    /// dresses the room.
    /// </summary>
    public void Use(ItemInfo info)
    {
        Pet pet = Pet.Instance;
        switch (info.ItemType)
        {
            case ItemType.Food:
                pet.Feed((FoodItemInfo) info);
                break;
            case ItemType.Treatment:
                pet.Heal((TreatmentItemInfo) info);
                break;
            case ItemType.Skin:
                // The cast assumes ItemType matches the info's subclass; a mismatch throws
                // InvalidCastException.
                SkinItemInfo skin = (SkinItemInfo) info;
                // The same tap toggles the skin. An equipped skin is taken off by its SkinType
                // slot; otherwise the skin is put on and checked against the pet's desires.
                if (GameHandler.Instance.PetDataController.IsSkinEquiped(skin.ItemId))
                {
                    pet.UnEquipSkin(skin.SkinType);
                }
                else
                {
                    pet.EquipSkin(skin);
                    PetDesireManager.Instance.CheckDesire(GameHandler.Instance.PetDataController, PetDesireManager.DesireType.Skins, skin.ItemId);
                }
                // Only the skin branch asks for a save here.
                pet.OnPetNeedSave();
                break;
            case ItemType.Decoration:
                BackgroundManager.Instance.UseDecoration((DecorationItemInfo) info);
                break;
            case ItemType.Background:
                BackgroundManager.Instance.SetBackground((BackgroundItemInfo) info);
                break;
        }
        // Rebuilds so the quantities and in-use stars reflect the use. A quantity change may
        // already have rebuilt the list once.
        Sort();
    }
}
