// Stand-in for the Adjust attribution SDK (com.adjust.sdk): only records the events.
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public AdjustEvent(string eventToken) { EventToken = eventToken; }

        public string EventToken { get; }
        public double? Revenue { get; private set; }
        public string Currency { get; private set; }

        public void setRevenue(double amount, string currency)
        {
            Revenue = amount;
            Currency = currency;
        }
    }

    public static class Adjust
    {
        public static readonly List<AdjustEvent> Tracked = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            // Only records and logs the event here; the Adjust SDK sends it to Adjust's servers.
            Tracked.Add(adjustEvent);
            Debug.Log("[Adjust] " + adjustEvent.EventToken + (adjustEvent.Revenue.HasValue ? " " + adjustEvent.Revenue + " " + adjustEvent.Currency : ""));
        }
    }
}
