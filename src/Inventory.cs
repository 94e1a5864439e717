using System;
using System.Collections.Generic;
using System.Linq;
using com.evlefen.LocalSave;

/// <summary>
/// The player's items: one line per catalogue item, with its quantity (0 when not owned), so a
/// saved inventory is never empty. Items flagged AutoConsumeItem (kamas, gems and token packs)
/// are never kept: adding one credits the user's money at once.
/// </summary>
public class Inventory
{
    public static Inventory Instance = new Inventory();

    /// <summary>
    /// Raised after every change, with the item line and its new quantity.
    /// </summary>
    public event Action<Item> OnQuantityChanged;

    private readonly Dictionary<int, Item> _items = new Dictionary<int, Item>();

    /// <summary>
    /// Replaces the whole content with the saved quantities.
    /// </summary>
    public void Initialize(List<Item.SerializedItem> serializedItems)
    {
        _items.Clear();
        foreach (Item.SerializedItem serializedItem in serializedItems)
        {
            GetOrCreate(serializedItem.ItemId).Quantity += Math.Max(0, serializedItem.Quantity);
        }
    }

    public void AddItem(int itemId, int quantity)
    {
        Item item = GetOrCreate(itemId);
        ItemInfo info;
        if (ItemManager.Instance.ItemsInfos.TryGetValue(itemId, out info) && info.AutoConsumeItem)
        {
            Consume(info, quantity);
        }
        else
        {
            item.Quantity += quantity;
        }
        QuantityChanged(item);
    }

    /// <summary>
    /// The quantity never goes below 0.
    /// </summary>
    public void RemoveItem(int itemId, int quantity)
    {
        Item item = GetOrCreate(itemId);
        item.Quantity = Math.Max(0, item.Quantity - quantity);
        QuantityChanged(item);
    }

    public int GetItemQuantity(int itemId)
    {
        Item item;
        return _items.TryGetValue(itemId, out item) ? item.Quantity : 0;
    }

    public bool HasItem(int itemId)
    {
        return GetItemQuantity(itemId) > 0;
    }

    /// <summary>
    /// True while the owned quantity plus the added one stays within the item's MaxQuantity.
    /// Auto-consumed items can always be added; unknown ids never.
    /// </summary>
    public bool CanAddItem(int itemId, int quantity)
    {
        ItemInfo info;
        if (!ItemManager.Instance.ItemsInfos.TryGetValue(itemId, out info))
        {
            return false;
        }
        if (info.AutoConsumeItem)
        {
            return true;
        }
        return GetItemQuantity(itemId) + quantity <= info.MaxQuantity;
    }

    /// <summary>
    /// Item id as text to quantity, the form of the account on the server.
    /// </summary>
    public Dictionary<string, int?> ToNetwork()
    {
        return Lines().ToDictionary(item => item.ItemId.ToString(), item => (int?)item.Quantity);
    }

    public IEnumerable<PbLocalSave.Types.PbAccount.Types.Item> ToLocal()
    {
        return Lines().Select(item => new PbLocalSave.Types.PbAccount.Types.Item {ItemId = item.ItemId, Quantity = item.Quantity}).ToList();
    }

    /// <summary>
    /// Every catalogue item, owned or not, then any other saved id.
    /// </summary>
    private List<Item> Lines()
    {
        if (ItemManager.Instance != null)
        {
            foreach (int itemId in ItemManager.Instance.ItemsInfos.Keys)
            {
                GetOrCreate(itemId);
            }
        }
        return _items.Values.ToList();
    }

    private Item GetOrCreate(int itemId)
    {
        Item item;
        if (!_items.TryGetValue(itemId, out item))
        {
            item = new Item(itemId, 0);
            _items[itemId] = item;
        }
        return item;
    }

    private void Consume(ItemInfo info, int quantity)
    {
        KamasPackItemInfo kamas = info as KamasPackItemInfo;
        if (kamas != null)
        {
            User.Instance.Gold += kamas.KamasQuantity * quantity;
            return;
        }
        GemsPackItemInfo gems = info as GemsPackItemInfo;
        if (gems != null)
        {
            User.Instance.Gems += gems.GemsQuantity * quantity;
            return;
        }
        TokenPackItemInfo tokens = info as TokenPackItemInfo;
        if (tokens != null)
        {
            User.Instance.Tokens += tokens.TokenQuantity * quantity;
        }
    }

    private void QuantityChanged(Item item)
    {
        if (OnQuantityChanged != null)
        {
            OnQuantityChanged(item);
        }
    }
}
