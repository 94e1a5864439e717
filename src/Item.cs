using System;

/// <summary>
/// A quantity of one catalogue item. Its data lives in ItemManager, looked up by ItemId.
/// </summary>
public class Item
{
    public int ItemId;
    public int Quantity;

    public Item(int itemId, int quantity)
    {
        ItemId = itemId;
        Quantity = quantity;
    }

    public ItemInfo GetItemInfo()
    {
        return ItemManager.Instance.ItemsInfos[ItemId];
    }

    /// <summary>
    /// An item of that id with quantity 0, or null when the catalogue has no such id.
    /// </summary>
    public static Item CreateItem(int itemId)
    {
        if (!ItemManager.Instance.ItemsInfos.ContainsKey(itemId))
        {
            return null;
        }
        return new Item(itemId, 0);
    }

    /// <summary>
    /// The saved form of an inventory line.
    /// </summary>
    [Serializable]
    public class SerializedItem
    {
        public int ItemId;
        public int Quantity;
    }
}
