/*
 * Builds lookup tables over the item list once at startup and serves random item picks for the
 * pet's needs, skins, decorations and backgrounds. Initialize fills an id index, per-type and
 * per-skin-type lists, and two per-type price tables built from PonderatedPrice. Each pick method
 * filters a per-type list and chooses uniformly, returning null when nothing matches. Instance is
 * set in Awake, so callers must run after it, and a lookup for a type with no loaded items throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Haapi.Swagger.Model;
using UnityEngine;
using Random = UnityEngine.Random;


public class ItemManager : MonoBehaviour
{
    public static int OneKama = 2006;
    public static int OneGem = 2026;
    public static int OneToken = 2030;
    public ItemList ItemList;
    public Dictionary<int, ItemInfo> ItemsInfos = new Dictionary<int, ItemInfo>();
    public Dictionary<ItemType, List<ItemInfo>> ItemsInfosByType = new Dictionary<ItemType, List<ItemInfo>>();
    public Dictionary<SkinType, List<SkinItemInfo>> SkinItemsInfosByType = new Dictionary<SkinType, List<SkinItemInfo>>();

    public static ItemManager Instance;
    public Dictionary<ItemType, int> InversedTotalPriceByType = new Dictionary<ItemType, int>();
    public Dictionary<ItemType, int> MaxPriceByType = new Dictionary<ItemType, int>();
    /// <summary>
    /// The first instance survives scene loads and builds the tables. Any later copy destroys its
    /// own GameObject before reaching Initialize, so the tables are built only once.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Initialize();
    }

    private void Initialize()
    {

        foreach (var info in ItemList.ItemsInfosList)
        {
            // Dictionary.Add throws on a duplicate ItemId, which stops the rest of the load.
            ItemsInfos.Add(info.ItemId, info);
            ItemType type = info.ItemType;
            int price = info.PonderatedPrice();
            if (!MaxPriceByType.ContainsKey(type))
            {
                MaxPriceByType[type] = 0;
            }
            // Keeps each type's cap one above its highest weighted price, so prices 10 and 30 give
            // a cap of 31.
            if (price >= MaxPriceByType[type])
            {
                MaxPriceByType[type] = price + 1;
            }


            if (!ItemsInfosByType.ContainsKey(type))
            {
                ItemsInfosByType.Add(type, new List<ItemInfo>());
            }

            // Skins are also indexed by SkinType; the cast assumes every Skin item is a
            // SkinItemInfo.
            if(type == ItemType.Skin)
            {
                SkinItemInfo skinInfo = (SkinItemInfo)info;
                SkinType skinType = skinInfo.SkinType;
                if (!SkinItemsInfosByType.ContainsKey(skinType))
                {
                    SkinItemsInfosByType.Add(skinType, new List<SkinItemInfo>());
                }
                SkinItemsInfosByType[skinType].Add(skinInfo);
            }


            ItemsInfosByType[type].Add(info);
        }

        // This second pass needs the finished caps. Each item adds its cap minus its price, so
        // cheaper items weigh more: with a cap of 31, prices 10 and 30 add 21 and 1, for a total
        // of 22.
        List<ItemInfo> itemsInfos = ItemsInfos.Values.ToList();
        foreach (var info in itemsInfos)
        {
            ItemType type = info.ItemType;
            int price = info.PonderatedPrice();
            if (!InversedTotalPriceByType.ContainsKey(type))
            {
                InversedTotalPriceByType[type] = 0;
            }
            InversedTotalPriceByType[type] += MaxPriceByType[type] - price;
        }
    }

    public ItemInfo GetTreatment(TreatmentType treatmentType)
    {
        List<ItemInfo> infos = new List<ItemInfo>();
        infos.AddRange(ItemsInfosByType[ItemType.Treatment].FindAll(info => ((TreatmentItemInfo)info).TreatmentType == treatmentType));
        if (infos.Count == 0)
        {
            return null;
        }
        // Random.Range with int bounds excludes the upper bound, so every index from 0 to Count -
        // 1 is equally likely.
        return infos[Random.Range(0, infos.Count)];
    }

    public ItemInfo GetRandomItemForLife(float life)
    {

        List<ItemInfo> infos = new List<ItemInfo>();
        // Keeps foods whose Health lies strictly between a quarter of life and life, so life 80
        // accepts Health 21 to 79. Full-heal and full-health treatments are added only when life
        // is at least 75.
        infos = ItemsInfosByType[ItemType.Food].FindAll(info => life > ((FoodItemInfo)info).Health && ((FoodItemInfo)info).Health > life / 4);

        infos.AddRange(ItemsInfosByType[ItemType.Treatment].FindAll(info => life >= 75 && (((TreatmentItemInfo)info).TreatmentType == TreatmentType.FullHeal || ((TreatmentItemInfo)info).TreatmentType == TreatmentType.FullHealth)));
        if (infos.Count == 0)
        {
            return null;
        }
        return infos[Random.Range(0, infos.Count)];
    }

    public ItemInfo GetRandomItemForHungriness(float hungriness)
    {

        List<ItemInfo> infos = new List<ItemInfo>();
        // Foods with Satiety below hungriness qualify; at 75 or more, the full-heal and
        // full-satiety treatments are added too.
        infos = ItemsInfosByType[ItemType.Food].FindAll(info => hungriness > ((FoodItemInfo)info).Satiety);


        infos.AddRange(ItemsInfosByType[ItemType.Treatment].FindAll(info => hungriness >= 75 && (((TreatmentItemInfo)info).TreatmentType == TreatmentType.FullHeal || ((TreatmentItemInfo)info).TreatmentType == TreatmentType.FullSaciety)));
        if (infos.Count == 0)
        {
            return null;
        }
        return infos[Random.Range(0, infos.Count)];
    }

    public ItemInfo GetRandomItemForHappiness(float happiness)
    {

        List<ItemInfo> infos = new List<ItemInfo>();
        // At 25 or below no food qualifies and the list stays empty. Treatments need happiness
        // strictly above 75.
        if (happiness > 25)
        {
            infos = ItemsInfosByType[ItemType.Food].FindAll(info => happiness > ((FoodItemInfo)info).Happiness);
        }

        infos.AddRange(ItemsInfosByType[ItemType.Treatment].FindAll(info => happiness > 75 && (((TreatmentItemInfo)info).TreatmentType == TreatmentType.FullHeal || ((TreatmentItemInfo)info).TreatmentType == TreatmentType.FullHappiness)));
        if (infos.Count == 0)
        {
            return null;
        }
        return infos[Random.Range(0, infos.Count)];
    }

    public ItemInfo GetRandomSkin(SkinType skin)
    {
        PetDataController dc = GameHandler.Instance.PetDataController;
        // Skips skins already equipped and skins hidden from the shop; throws if no skin of this
        // type was loaded.
        List<SkinItemInfo> infos = SkinItemsInfosByType[skin].FindAll(info => !dc.IsSkinEquiped(info.ItemId) && info.MustDisplayOnShop() );
        if (infos.Count == 0)
        {
            return null;
        }
        return infos[Random.Range(0, infos.Count)];
    }

    public ItemInfo GetRandomDecoration(DecorationType decorationType)
    {
        PetDataController dc = GameHandler.Instance.PetDataController;
        // Only decorations of the requested type with no equipped copies that are visible in the
        // shop qualify.
        var infos = ItemsInfosByType[ItemType.Decoration].FindAll(info => ((DecorationItemInfo)info).DecorationType == decorationType && dc.CountEquipedDecorations(info.ItemId) == 0 && info.MustDisplayOnShop());

        if (infos.Count == 0)
        {
            return null;
        }
        return infos[Random.Range(0, infos.Count)];
    }

    public ItemInfo GetRandomBackground()
    {
        // The pet's current background is excluded.
        List<ItemInfo> infos = ItemsInfosByType[ItemType.Background].FindAll(info => GameHandler.Instance.PetDataController.PetData.Background != info.ItemId && info.MustDisplayOnShop());
        if (infos.Count == 0)
        {
            return null;
        }
        return infos[Random.Range(0, infos.Count)];
    }


    /// <summary>
    /// Disease codes 0, 1, 2 and 3 map to the cough, solitary, flue and virus removal treatments,
    /// and the first listed match is returned. Any other code, or no matching item, gives null.
    /// </summary>
    public ItemInfo GetTreatmentForDisease(int disease)
    {
        return ItemsInfosByType[ItemType.Treatment].FirstOrDefault(item =>
        {
            TreatmentType thisTreatment = ((TreatmentItemInfo)item).TreatmentType;
            return
                disease == 0 && thisTreatment == TreatmentType.RemoveCoughDisease ||
                disease == 2 && thisTreatment == TreatmentType.RemoveFlueDisease ||
                disease == 1 && thisTreatment == TreatmentType.RemoveSolitaryDisease ||
                disease == 3 && thisTreatment == TreatmentType.RemoveVirusDisease;
        });
    }

    public ItemInfo GetRandomItemForDirtiness(float dirtiness)
    {
        // A soap qualifies only when its DirtinessLoss is strictly below the current dirtiness, so
        // a soap removing 30 is offered only above 30.
        var infos = ItemsInfosByType[ItemType.Treatment].FindAll(info => ((TreatmentItemInfo)info).TreatmentType == TreatmentType.Soap && dirtiness > ((TreatmentItemInfo)info).AdditionnalData.DirtinessLoss);
        if (infos.Count == 0)
        {
            return null;
        }
        return infos[Random.Range(0, infos.Count)];
    }
}
