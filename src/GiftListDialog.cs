using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists the gifts of a finished garden mission, one row per item with its quantity. Collecting
/// (the button or the back input) grants them all to the inventory, where kamas and gems are
/// credited at once, saves, reports through OnGiftRetrieved and closes the dialog.
/// </summary>
public class GiftListDialog : MonoBehaviour
{
    public RectTransform List;
    public GameObject ItemPrefab;
    public Button CollectButton;

    public Action OnGiftRetrieved;

    private readonly List<KeyValuePair<ItemInfo, int>> _gifts = new List<KeyValuePair<ItemInfo, int>>();
    private bool _collected;
    private bool _backUsed;

    void Awake()
    {
        CollectButton.onClick.AddListener(Collect);
        GlobalInputManager.Instance.OnBack(() =>
        {
            _backUsed = true;
            Collect();
        });
    }

    /// <summary>
    /// A null item (an empty weighted pick) or a quantity below 1 adds nothing.
    /// </summary>
    public void AddItem(ItemInfo item, int quantity)
    {
        if (item == null || quantity <= 0)
        {
            return;
        }

        _gifts.Add(new KeyValuePair<ItemInfo, int>(item, quantity));

        GameObject row = Instantiate(ItemPrefab, List.transform, false);
        row.transform.localScale = Vector3.one;
        row.transform.Find("Icon").GetComponent<Image>().sprite = item.Icon;
        row.transform.Find("Name").GetComponent<Text>().text = item.GetTranslatedName();
        row.transform.Find("Quantity").GetComponent<Text>().text = "x" + quantity;
    }

    public List<KeyValuePair<ItemInfo, int>> Gifts()
    {
        return _gifts;
    }

    public void Collect()
    {
        if (_collected)
        {
            return;
        }
        _collected = true;
        // A button collect leaves the back handler on the stack: take it off.
        if (!_backUsed)
        {
            GlobalInputManager.Instance.OnBackCancel();
        }

        foreach (KeyValuePair<ItemInfo, int> gift in _gifts)
        {
            Inventory.Instance.AddItem(gift.Key.ItemId, gift.Value);
        }
        SaveManager.Instance.SaveAccount();

        if (OnGiftRetrieved != null)
        {
            OnGiftRetrieved();
        }
        Destroy(gameObject);
    }
}
