using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds the catalogue row of a stage and chooses the next one. The next type is the pet's
/// strongest evolution rate (Normal on a tie); a mature pet has no next stage.
/// </summary>
public class EvolutionManager
{
    public static readonly EvolutionManager Instance = new EvolutionManager();

    private List<LocalEvolution> _evolutions;

    public List<LocalEvolution> Evolutions
    {
        get
        {
            if (_evolutions == null)
            {
                EvolutionList list = Resources.Load<EvolutionList>("EvolutionList");
                if (list == null)
                {
                    Debug.LogError("EvolutionList asset missing from Resources");
                    return new List<LocalEvolution>();
                }
                _evolutions = list.Evolutions;
            }
            return _evolutions;
        }
    }

    /// <summary>
    /// A baby has one row whatever the type asked; an unknown type falls back to the first row
    /// of that age. Null when the age has no row.
    /// </summary>
    public LocalEvolution GetEvolution(int age, int typeId)
    {
        List<LocalEvolution> ofAge = Evolutions.Where(e => (int) e.AgeType == age).ToList();
        if (ofAge.Count == 0)
        {
            return null;
        }
        LocalEvolution evolution = ofAge.FirstOrDefault(e => (int) e.EvolutionType == typeId);
        return evolution ?? ofAge[0];
    }

    public LocalEvolution GetNextEvolutionFor(PetDataController petDataController)
    {
        Dictionary<EvolutionType, double> rates = petDataController.GetEvolutionRates();
        EvolutionType best = EvolutionType.Normal;
        foreach (KeyValuePair<EvolutionType, double> rate in rates)
        {
            if (rate.Value > rates[best])
            {
                best = rate.Key;
            }
        }
        return GetNextEvolutionFor(petDataController, best);
    }

    /// <summary>
    /// The next age's row of the given type; null from MATURE on.
    /// </summary>
    public LocalEvolution GetNextEvolutionFor(PetDataController petDataController, EvolutionType type)
    {
        int age = petDataController.PetData.Age;
        if (age >= (int) AgeType.MATURE)
        {
            return null;
        }
        return Evolutions.FirstOrDefault(e => (int) e.AgeType == age + 1 && e.EvolutionType == type);
    }
}
