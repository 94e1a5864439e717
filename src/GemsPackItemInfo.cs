using UnityEngine;

public class GemsPackItemInfo : ItemInfo
{
    public int GemsQuantity;
    public Sprite ShopIcon;

    /// <summary>
    /// Every new pack starts with AutoConsumeItem set.
    /// </summary>
    public GemsPackItemInfo()
        : base()
    {
        AutoConsumeItem = true;
    }
}
