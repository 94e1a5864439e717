using System;
using UnityEngine;

/// <summary>
/// Persistent ironSource rewarded-video wrapper holding one pair of callbacks at a time.
/// </summary>
public class AdManager : MonoBehaviour
{
    public static AdManager Instance;

    private const string AndroidAppKey = "YOUR_ANDROID_APP_KEY";
    private const string IOsAppKey = "YOUR_IOS_APP_KEY";
    private string _appKey;

    private bool _init;

    private Action<IronSourcePlacement> _onVideoViewEvent;
    private Action _onAdFailedOrSkipEvent;
    private bool _adAvailable;

    private void Awake()
    {
        // Only the first instance survives scene loads; later copies destroy themselves.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Called at game launch
    /// </summary>
    private void Initialize()
    {
        // Hooks the events only once, so handlers are not added twice.
        if(_init)
            return;
        _init = true;
        _appKey = AndroidAppKey;
        
        // Ad events
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        
        // Ad init
        IronSource.Agent.init(_appKey, IronSourceAdUnits.REWARDED_VIDEO);
    }

    public bool IsAdAvailable()
    {
        return _adAvailable;
    }

    /// <summary>
    /// Shows ad with event upon completion
    /// </summary>
    /// <param name="onAdSuccessFullyComplete"></param>
    /// <param name="placementName"></param>
    public void ShowRewardedVideo(Action<IronSourcePlacement> onAdSuccessFullyComplete, Action onAdFailOrSkipped,
        string placementName = null)
    {
        // A null placement shows the default placement.
        if (placementName != null && IronSource.Agent.getPlacementInfo(placementName) == null)
        {
            Debug.LogError("[IronSource] Invalid placement : " + placementName);
            return;
        }

        // A capped or invalid placement returns without calling either callback.
        if (IronSource.Agent.isRewardedVideoPlacementCapped(placementName))
        {
            Debug.LogError("[IronSource] Placement capped : " + placementName);
            return;
        }
        // Each call replaces the callbacks of the previous one.
        _onVideoViewEvent = onAdSuccessFullyComplete;
        _onAdFailedOrSkipEvent = onAdFailOrSkipped;
        if (placementName != null)
        {
            IronSource.Agent.showRewardedVideo(placementName);
        }
        else
        {
            IronSource.Agent.showRewardedVideo();
        }
    }

    #region Event Handers
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        Debug.LogWarning("[IronSource] RewardedVideoAdShowFailedEvent : " + error);
        // A show failure reaches the fail callback, as does closing without a reward.
        _onAdFailedOrSkipEvent?.Invoke();
    }
    
    //Invoked when the user completed the video and should be rewarded. 
    //@param placement - placement object which contains the reward data
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        Debug.Log("[IronSource] RewardedVideoAdRewardedEvent with placement : " + placement);
        // The callback is not cleared, so a later reward event calls it again. The skip callback
        // is, so the close that follows the reward reports no skip.
        _onAdFailedOrSkipEvent = null;
        _onVideoViewEvent?.Invoke(placement);
    }
    
    //Invoked when the End User has finished watching the video.	
    void RewardedVideoAdEndedEvent()
    {
        Debug.Log("[IronSource] RewardedVideoAdEndedEvent");
    }

    //Invoked when the video ad starts playing.
    void RewardedVideoAdStartedEvent()
    {
        Debug.Log("[IronSource] RewardedVideoAdStartedEvent");
    }

    // Used to check if ad is available. Must be called after initialization
    void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        Debug.Log("[IronSource] RewardedVideoAvailabilityChangedEvent " + available);
        // False until the first availability event arrives.
        _adAvailable = available;
    }

    //Invoked when the Rewarded Video ad view is about to be closed.
    //Your activity will now regain its focus.
    void RewardedVideoAdClosedEvent()
    {
        Debug.Log("[IronSource] RewardedVideoAdClosedEvent");
        _onAdFailedOrSkipEvent?.Invoke();
    }
    
    //Invoked when the Rewarded Video ad view has opened.
    //Your activity will lose focus.
    void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("[IronSource] RewardedVideoAdOpenedEvent");
    }
    #endregion
}
