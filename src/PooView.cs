using UnityEngine;

/// <summary>
/// A displayed poo: its sprite is the icon of the poo item it shows.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class PooView : MonoBehaviour
{
    public int ItemId { get; private set; }

    public void SetItemId(int itemId)
    {
        ItemId = itemId;
        ItemInfo itemInfo;
        ItemManager.Instance.ItemsInfos.TryGetValue(itemId, out itemInfo);
        GetComponent<SpriteRenderer>().sprite = itemInfo != null ? itemInfo.Icon : null;
    }
}
