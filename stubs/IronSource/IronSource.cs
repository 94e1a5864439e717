// Stand-in for the ironSource ads SDK (IronSource, IronSourceEvents...): every rewarded video is shown to its end.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
}

public class IronSourcePlacement
{
    readonly string _name, _rewardName;
    readonly int _rewardAmount;

    public IronSourcePlacement(string placementName, string rewardName, int rewardAmount)
    {
        _name = placementName;
        _rewardName = rewardName;
        _rewardAmount = rewardAmount;
    }

    public string getPlacementName() { return _name; }
    public string getRewardName() { return _rewardName; }
    public int getRewardAmount() { return _rewardAmount; }
    public override string ToString() { return _name + " : " + _rewardName + " : " + _rewardAmount; }
}

public class IronSourceError
{
    readonly int _code;
    readonly string _description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        _code = errorCode;
        _description = errorDescription;
    }

    public int getCode() { return _code; }
    public string getDescription() { return _description; }
    public override string ToString() { return _code + " : " + _description; }
}

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void Availability(bool available) { onRewardedVideoAvailabilityChangedEvent?.Invoke(available); }

    // A full view: opened, started, ended, rewarded with the placement, closed.
    internal static void View(IronSourcePlacement placement)
    {
        onRewardedVideoAdOpenedEvent?.Invoke();
        onRewardedVideoAdStartedEvent?.Invoke();
        onRewardedVideoAdEndedEvent?.Invoke();
        onRewardedVideoAdRewardedEvent?.Invoke(placement);
        onRewardedVideoAdClosedEvent?.Invoke();
    }

    internal static void ShowFailed(IronSourceError error) { onRewardedVideoAdShowFailedEvent?.Invoke(error); }
}

public class IronSource
{
    public const string DefaultPlacement = "DefaultRewardedVideo";
    static readonly IronSource _agent = new IronSource();

    string _appKey;

    // Views shown so far (placement names), for tests.
    public readonly List<string> Shown = new List<string>();

    public static IronSource Agent { get { return _agent; } }

    public void init(string appKey, params string[] adUnits)
    {
        _appKey = appKey;
        Debug.Log("[IronSource stand-in] init " + appKey + " " + string.Join(",", adUnits));
        // Reports a video as available right away, whereas the SDK loads ads in the background and
        // raises availability only when one is ready.
        IronSourceEvents.Availability(true);
    }

    public void onApplicationPause(bool isPaused) { }

    public IronSourcePlacement getPlacementInfo(string placementName)
    {
        // Any name that is not null gets a fixed reward of 1 "Reward", whereas the SDK returns the
        // reward set up for that placement.
        return placementName == null ? null : new IronSourcePlacement(placementName, "Reward", 1);
    }

    /// <summary>
    /// Never capped here, whereas the SDK applies the capping set up for the placement.
    /// </summary>
    public bool isRewardedVideoPlacementCapped(string placementName) { return false; }

    public void showRewardedVideo() { showRewardedVideo(DefaultPlacement); }

    public void showRewardedVideo(string placementName)
    {
        if (_appKey == null)
        {
            IronSourceEvents.ShowFailed(new IronSourceError(508, "Init failed: no application key"));
            return;
        }
        Shown.Add(placementName);
        IronSourceEvents.View(getPlacementInfo(placementName));
    }
}
