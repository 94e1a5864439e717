/*
 * Builds the gondola offer for a weekday. The day picks an evolution type, which selects a color
 * and a store key template, and the current week of the year picks which three numbered keys fill
 * the offer. Both static tables are built lazily on the first GetDay call and are shared by every
 * instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopGondolaManager : MonoBehaviour
{
    private static Dictionary<EvolutionType, Color> _colors;
    private static Dictionary<EvolutionType, string> _shopKeys;

    private static void Initialize()
    {
        _colors = new Dictionary<EvolutionType, Color>
        {
            {EvolutionType.None, UiFriendUtils.ColorNone},
            {EvolutionType.Normal, UiFriendUtils.ColorModerate},
            {EvolutionType.Gorgeous, UiFriendUtils.ColorBeauty},
            {EvolutionType.Evil, UiFriendUtils.ColorBrakmar},
            {EvolutionType.Dirty, UiFriendUtils.ColorDirty},
            {EvolutionType.Fat, UiFriendUtils.ColorFat},
            {EvolutionType.Reflection, UiFriendUtils.ColorBonta}
        };
        _shopKeys = new Dictionary<EvolutionType, string>
        {
            {EvolutionType.None, "com.pelnerix.dofuspets.gondola.none.{0}"},
            {EvolutionType.Normal, "com.pelnerix.dofuspets.gondola.normal.{0}"},
            {EvolutionType.Gorgeous, "com.pelnerix.dofuspets.gondola.gorgeous.{0}"},
            {EvolutionType.Evil, "com.pelnerix.dofuspets.gondola.evil.{0}"},
            {EvolutionType.Dirty, "com.pelnerix.dofuspets.gondola.dirty.{0}"},
            {EvolutionType.Fat, "com.pelnerix.dofuspets.gondola.fat.{0}"},
            {EvolutionType.Reflection, "com.pelnerix.dofuspets.gondola.reflection.{0}"}
        };

    }
    public GondolaDay GetDay(DayOfWeek day)
    {
        if (_colors == null || _shopKeys == null)
        {
            Initialize();
        }
        if (_colors == null || _shopKeys == null)
        {
            return null;
        }

        // Uses local time. The passed day selects only the evolution, while the week always comes
        // from today.
        DateTime today = DateTime.Now;

        // Days 1 to 7 fall in week 1, and day 10 gives ceil(1.43) = 2. Modulo 4 cycles the weeks
        // as 1, 2, 3, 0, and multiplying by 3 then gives key slots 4-6, 7-9, 10-12 and 1-3.
        int weekOfYear = Mathf.CeilToInt(today.DayOfYear / 7f);
        int weekInCycle = weekOfYear % 4;
        int gondolaIndex = weekInCycle * 3;

        // DayOfWeek converts by its numeric value, with Sunday as 0. A value missing from the
        // tables throws KeyNotFoundException.
        EvolutionType evolution = (EvolutionType)day;
        string key = _shopKeys[evolution];

        return new GondolaDay
        {
            Evolution = evolution,
            Color       = _colors[evolution],
            Keys = new[]
            {
                Pelnerix.Purchasing.PelnerixIapButton.PelnerixIapButtonStoreManager.FormatGondolaKey(key, gondolaIndex+1),
                Pelnerix.Purchasing.PelnerixIapButton.PelnerixIapButtonStoreManager.FormatGondolaKey(key, gondolaIndex+2),
                Pelnerix.Purchasing.PelnerixIapButton.PelnerixIapButtonStoreManager.FormatGondolaKey(key, gondolaIndex+3)
            }
        };
    }

    #region Helper
    /// <summary>
    /// Result holding the evolution, its display color and three formatted store keys.
    /// </summary>
    public class GondolaDay
    {
        public EvolutionType Evolution;
        public Color         Color;
        public string[]      Keys;
    }

    #endregion  // Helper
}
