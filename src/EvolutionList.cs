using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The evolution catalogue asset: one LocalEvolution per age and type.
/// </summary>
[Serializable]
public class EvolutionList : ScriptableObject
{
    public List<LocalEvolution> Evolutions = new List<LocalEvolution>();
}
