/*
 * ItemInfo subtype holding a token quantity, marked as auto-consume.
 */
using UnityEngine;

public class TokenPackItemInfo : ItemInfo
{
    public int TokenQuantity;

    public TokenPackItemInfo()
        : base()
    {
        AutoConsumeItem = true;
    }
}
