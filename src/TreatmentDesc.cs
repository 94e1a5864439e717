/*
 * Static table of fixed description texts keyed by treatment type, one entry for each listed
 * TreatmentType. Reading a type that has no entry with the indexer throws KeyNotFoundException.
 */
using System.Collections.Generic;

public class TreatmentDesc
{

    public static Dictionary<TreatmentType,string> Desc = new Dictionary<TreatmentType, string>
    {
        {TreatmentType.RemoveCoughDisease , "Supprime la Virustine" },
        {TreatmentType.RemoveSolitaryDisease , "Supprime le Pataugerme" },
        {TreatmentType.RemoveFlueDisease , "Supprime la Bacterrib" },
        {TreatmentType.RemoveVirusDisease , "Supprime la Verminocule" },
        {TreatmentType.FullEnergy , "Redonne de l'energie"  },
        {TreatmentType.FullHealth , "Redonne de la vie"  },
        {TreatmentType.FullSaciety , "Redonne de la satiété"  },
        {TreatmentType.FullHappiness , "Redonne de la joie"  },
        {TreatmentType.WeightLoss , "Fait perdre du poids"  },
        {TreatmentType.FullHeal , "Potion miracle du docteur Bohbo" },
        {TreatmentType.AccelerateGrowth10, "Accélérateur de croissance" },
        {TreatmentType.DecelerateGrowth, "Décélérateur de croissance" }
    };
}
