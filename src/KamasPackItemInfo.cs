/*
 * ItemInfo subtype holding a quantity and shop icon, marked as auto-consume.
 */
using UnityEngine;

public class KamasPackItemInfo : ItemInfo
{
    public int KamasQuantity;
    public Sprite ShopIcon;

    public KamasPackItemInfo()
        : base()
    {
        AutoConsumeItem = true;
    }
}
