/*
 * Defines the item data asset that ItemManager loads: a ScriptableObject carrying serialized
 * identity and shop fields, derived pricing, translated text and virtual stat bonuses that
 * subclasses override. One pricing rule runs throughout: an item with no positive HardPrice is
 * paid in SoftPrice, otherwise in HardPrice, and Price, UserHasEnoughMoney and PonderatedPrice all
 * branch on IsSoftPrice. CreateItemType maps an ItemType to a new instance of the matching
 * subclass, and CompareTo and DecorationComparison give two separate sort orders.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ItemInfo : ScriptableObject, IComparable<ItemInfo>
{
    [JsonData]
    public string Name = string.Empty;
    [JsonData]
    public string Description;
    [JsonData]
    public int    HardPrice;
    public Sprite   Icon;
    [JsonData]
    public int    ItemId;
    [JsonData]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType ItemType;
    [JsonData]
    public int    MaxQuantity;
    [JsonData]
    public int    SoftPrice;
    [JsonData]
    public bool   AutoConsumeItem;
    [JsonData]
    public bool   SpinWheelExclusive;
    [JsonData]
    public bool   GardenMissionExclusive;
    [JsonData]
    public bool   HideInShop;
    [JsonData]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemStatType ItemStatType;
    [JsonData]
    public string StoreKey;

    #region public constructor
    public ItemInfo()
    {

    }

    #endregion

    #region public methods
    /// <summary>
    /// True for skins and for decorations other than POO. The cast runs only when ItemType is
    /// Decoration, so such an item must then be a DecorationItemInfo or the cast throws.
    /// </summary>
    public bool QuantityIslevel()
    {
        return ItemType == ItemType.Decoration && !(((DecorationItemInfo)this).DecorationType == DecorationType.POO) || ItemType == ItemType.Skin;
    }

    public string GetTranslatedName()
    {
        // When no translation instance exists, the raw Name is returned unchanged.
        TranslationBase tb = TranslationBase.Instance;
        if (tb != null)
        {
            return tb.GetTranslationFor(Name);
        }
        return Name;
    }

    public string GetTranslatedDescription()
    {
        TranslationBase tb = TranslationBase.Instance;
        if (tb != null)
        {
            return tb.GetTranslationFor(Description);
        }
        return Description;
    }

    public int Price
    {
        get
        {
            return IsSoftPrice() ? SoftPrice : HardPrice;
        }
    }

    public bool UserHasEnoughMoney
    {
        get
        {
            // Soft-priced items are checked against the user's Gold and the rest against Gems; the
            // >= means an exact balance is enough.
            return IsSoftPrice() ? User.Instance.Gold >= SoftPrice : User.Instance.Gems >= HardPrice;
        }
    }

    /// <summary>
    /// A zero or negative HardPrice means soft pricing, so an item with both prices at zero counts
    /// as soft-priced with a Price of 0.
    /// </summary>
    public bool IsSoftPrice()
    {
        return HardPrice <= 0;
    }

    public int PonderatedPrice()
    {
        // Puts both currencies on one scale by multiplying hard prices by 40. HardPrice 5 gives
        // 200, while HardPrice 0 with SoftPrice 150 gives 150.
        return IsSoftPrice() ? Price : 40 * Price;
    }

    public bool IsRealCurrencyPrice()
    {
        return !string.IsNullOrEmpty(StoreKey);
    }

    public override string ToString()
    {
        return Name + " id=" + ItemId;
    }

    public virtual int BonusSatiety()
    {
        return 0;
    }

    public virtual int BonusHealth()
    {
        return 0;
    }

    public virtual int BonusHappiness()
    {
        return 0;
    }

    public virtual int BonusCalories()
    {
        return 0;
    }

    public virtual int BonusEnergy()
    {
        return 0;
    }

    public virtual int BonusBeauty()
    {
        return 0;
    }

    public virtual int BonusDirtiness()
    {
        return 0;
    }

    /// <summary>
    /// The item is hidden when any of the garden, spin-wheel or hide flags is set; subclasses may
    /// override this.
    /// </summary>
    public virtual bool MustDisplayOnShop()
    {
        return !GardenMissionExclusive && !SpinWheelExclusive && !HideInShop;
    }

    /// <summary>
    /// None and Incubator both yield a plain ItemInfo, and any unlisted value returns null.
    /// Instances come from ScriptableObject.CreateInstance, so subclass constructors such as the
    /// auto-consume ones run.
    /// </summary>
    public static ItemInfo CreateItemType(ItemType itemType)
    {
        switch (itemType)
        {
        case ItemType.None : return CreateInstance<ItemInfo>() ;
        case ItemType.Food : return CreateInstance<FoodItemInfo>() ;
        case ItemType.Treatment : return CreateInstance<TreatmentItemInfo>() ;
        case ItemType.Skin : return CreateInstance<SkinItemInfo>() ;
        case ItemType.Decoration : return CreateInstance<DecorationItemInfo>() ;
        case ItemType.Background : return CreateInstance<BackgroundItemInfo>() ;
        case ItemType.KamasPack : return CreateInstance<KamasPackItemInfo>() ;
        case ItemType.GemsPack : return CreateInstance<GemsPackItemInfo>() ;
        case ItemType.TokenPack: return CreateInstance<TokenPackItemInfo>() ;
        case ItemType.Incubator : return CreateInstance<ItemInfo>() ;
        default: return null;
        }
    }

    /// <summary>
    /// Copies only id, type, name, description, max quantity, icon and both prices. The flags,
    /// ItemStatType and StoreKey keep their current values, and a null item throws.
    /// </summary>
    public void CopyFrom(ItemInfo item)
    {
        ItemId = item.ItemId;
        ItemType = item.ItemType;
        Name = item.Name;
        Description = item.Description;
        MaxQuantity = item.MaxQuantity;
        Icon = item.Icon;
        SoftPrice = item.SoftPrice;
        HardPrice = item.HardPrice;
    }

    /// <summary>
    /// Orders by HardPrice, then SoftPrice, then ItemId, so cheaper items sort first. A null other
    /// counts as smaller than this.
    /// </summary>
    public int CompareTo(ItemInfo other)
    {
        if (ReferenceEquals(this, other))
        {
            return 0;
        }
        if (ReferenceEquals(null, other))
        {
            return 1;
        }
        int result = HardPrice.CompareTo(other.HardPrice);
        if (result != 0)
        {
            return result;
        }

        result = SoftPrice.CompareTo(other.SoftPrice);
        if (result != 0)
        {
            return result;
        }

        result = ItemId.CompareTo(other.ItemId);
        return result;
    }


    /// <summary>
    /// This and other must both be DecorationItemInfo or the casts throw. FLOOR ranks 0, POO ranks
    /// 1 and every other type ranks 2, so two different types that both rank 2 still compare as
    /// equal.
    /// </summary>
    public int DecorationComparison(ItemInfo other)
    {
        DecorationItemInfo decorationInfo = (DecorationItemInfo)this;
        DecorationItemInfo otherDecoInfo = (DecorationItemInfo)other;
        DecorationType thisDecoType = decorationInfo.DecorationType;
        DecorationType thatDecoType = otherDecoInfo.DecorationType;

        if (Equals(thisDecoType, thatDecoType))
        {
            return 0;
        }

        int thisRank = thisDecoType == DecorationType.FLOOR ? 0 : thisDecoType == DecorationType.POO ? 1 : 2;
        int thatRank = thatDecoType == DecorationType.FLOOR ? 0 : thatDecoType == DecorationType.POO ? 1 : 2;

        return Comparer<int>.Default.Compare(thisRank, thatRank);
    }
    #endregion // public methods
}

/// <summary>
/// Container asset whose list ItemManager indexes at startup.
/// </summary>
[Serializable]
public class ItemList : ScriptableObject
{
    [JsonData]
    public List<ItemInfo> ItemsInfosList = new List<ItemInfo>();
}
