using com.evlefen.LocalSave;

/// <summary>
/// Conversions between the local save's items and the inventory's.
/// </summary>
public static class InventoryUtils
{
    public static Item.SerializedItem SerializedItem(PbLocalSave.Types.PbAccount.Types.Item item)
    {
        return new Item.SerializedItem { ItemId = item.ItemId, Quantity = item.Quantity };
    }
}
