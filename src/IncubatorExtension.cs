/*
 * Derives an incubator's countdown from its Date string, which ends 1,209,600 seconds after that
 * date as measured against local DateTime.Now.
 */
using Com.Pelnerix.Dofuspets.Swagger.Model;
using System;
using UnityEngine;

public static class IncubatorExtension {
    public static int TotalSecondsDuration = 14 * 24 * 60 * 60; //14 jours
    
    public static bool Ended(this Incubator incubator) {
        // Exactly zero seconds left counts as ended.
        return RemainingTime(incubator).TotalSeconds <= 0;
    }

    public static TimeSpan RemainingTime(this Incubator incubator) {
        return DateTime.Parse(incubator.Date).AddSeconds(TotalSecondsDuration) - DateTime.Now;
    }
}
