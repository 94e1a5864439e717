/*
 * ItemInfo subtype adding the SkinType used for indexing, plus a skin name.
 */
using System;

[Serializable]
public class SkinItemInfo : ItemInfo
{
    public SkinType SkinType;
    public string   SkinName;
}
