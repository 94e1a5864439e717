/*
 * Rolls the random rewards for a garden mission of a given type and adds them to a GiftListDialog.
 * Loot draws the categories in a fixed order. Kamas and one food item always drop. Gems drop at a
 * fixed chance, while treatments, skins and decorations drop at chances that grow with the type's
 * ordinal.
 */
using System;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class GardenMissionLooter
{
    private readonly GardenMissionType _type;
    private readonly GiftListDialog    _dialog;

    public GardenMissionLooter(GardenMissionType type, GiftListDialog dialog)
    {
        _type   = type;
        _dialog = dialog;
    }

    public void Loot()
    {
        AddKamas();
        AddGems();
        AddFoods();
        AddTreatments();
        AddCustom();
        AddDecoration();
    }

    private void AddKamas()
    {
        double hours = GardenMissionUtils.DurationFrom(_type).TotalHours;
        // About ten per mission hour, scaled by ±25%: a 6-hour mission gives round(60 × 0.75 to
        // 1.25), that is 45 to 75.
        int    quantity = Convert.ToInt32(Math.Round(10 * hours * UnityEngine.Random.Range(0.75f, 1.25f)));
        _dialog.AddItem(ItemManager.Instance.ItemsInfos[ItemManager.OneKama], quantity);
    }

    private void AddGems()
    {
        // Passes about one roll in four; the gem count is the type's ordinal plus one.
        if (UnityEngine.Random.Range(0f, 1f) > 0.25f)
        {
            return;
        }

        _dialog.AddItem(ItemManager.Instance.ItemsInfos[ItemManager.OneGem], (int)_type + 1);
    }

    private void AddFoods()
    {
        _dialog.AddItem(GetPonderatedItem(ItemType.Food), 1);
    }

    private void AddTreatments()
    {
        // The chance is the ordinal divided by 3, with a floor of 0.01: ordinal 0 gives 1%,
        // ordinal 3 gives 100%.
        float rate = Mathf.Max(0.01f, (int)_type / 3f);
        if (UnityEngine.Random.Range(0f, 1f) > rate)
        {
            return;
        }

        _dialog.AddItem(GetPonderatedItem(ItemType.Treatment), 1);
    }

    private void AddCustom()
    {
        // The chance is the ordinal × 0.02 / 3, with a floor of 0.001: ordinal 0 gives 0.1%,
        // ordinal 3 gives 2%.
        float rate = Mathf.Max(0.001f, (int)_type * 0.02f / 3f);
        if (UnityEngine.Random.Range(0f, 1f) > rate)
        {
            return;
        }

        var customs = ItemManager.Instance.ItemsInfosByType[ItemType.Skin]
                                 .Where(i => i.GardenMissionExclusive)
                                 .ToList();

        _dialog.AddItem(customs[UnityEngine.Random.Range(0, customs.Count)], 1);
    }

    private void AddDecoration()
    {
        float rate = Mathf.Max(0.001f, (int)_type * 0.02f / 3f);
        if (UnityEngine.Random.Range(0f, 1f) > rate)
        {
            return;
        }

        var decorations = ItemManager.Instance.ItemsInfosByType[ItemType.Decoration]
                                     .Where(i => i.GardenMissionExclusive)
                                     .ToList();

        _dialog.AddItem(decorations[UnityEngine.Random.Range(0, decorations.Count)], 1);
    }

    /// <summary>
    /// Weighted pick where each item weighs maxPrice minus its PonderatedPrice, so cheaper items
    /// drop more often. A point is drawn up to InversedTotalPriceByType, and the running sum of
    /// weights returns the first item that passes it. Example: maxPrice 10 and prices 4 and 8 give
    /// weights 6 and 2; point 5 picks the first item, point 7 the second.
    /// </summary>
    private static ItemInfo GetPonderatedItem(ItemType itemType)
    {
        int maxPrice = ItemManager.Instance.MaxPriceByType[itemType];
        var all = ItemManager.Instance.ItemsInfosByType[itemType];

        var pool = new System.Collections.Generic.List<ItemInfo>(all);

        int totalSlots = ItemManager.Instance.InversedTotalPriceByType[itemType];
        float slot = UnityEngine.Random.Range(0f, totalSlots);

        float current = 0f;
        foreach (ItemInfo ii in pool)
        {
            current += maxPrice - ii.PonderatedPrice();
            if (current > slot)
            {
                return ii;
            }
        }

        return null;
    }
}
