/*
 * Treatment item subtype. TreatmentType drives ItemManager's filters, and the beauty and dirtiness
 * bonuses come from the SoapData struct, which holds zeros when unset.
 */
using System;
using UnityEngine;

#region jsonObjects

[Serializable]
public class TreatmentItemInfo : ItemInfo
{
    public TreatmentType TreatmentType;
    public TreatmentItemInfo.SoapData AdditionnalData;

    public TreatmentItemInfo()
        : base()
    {
    }

    public override int BonusBeauty()
    {
        return AdditionnalData.BeautyBonus;
    }

    public override int BonusDirtiness()
    {
        return AdditionnalData.DirtinessLoss;
    }

    [Serializable]
    public struct SoapData
    {
        public int DirtinessLoss;
        public int BeautyBonus;
    }
}
#endregion // JsonData
