/*
 * Shows and drives one garden mission. InitWith hands in the mission, and UpdateTimer repeats once
 * per second while the component is enabled. Each tick redraws the countdown and the ad button's
 * state, or asks the parent GardenMru to switch to the gift once the mission has ended. The ad and
 * cancel actions share _requestRunning, which blocks a second request until the first one's
 * success or error callback clears it, or for the ad, ShowRewardedVideo's second callback.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Client;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The running mission of the garden pet: its bundle, a countdown to its end, an ad that brings the
/// end closer (AdTimeGain each, at most MaxAdRate ads per hour of mission) and a cancel button.
/// When the countdown ends, the gift is shown.
/// </summary>
public class GardenTimer : MonoBehaviour
{
    public Image BundleImg;
    public Text TimeText;
    public Button AdButton;
    public Button CancelButton;

    public Action OnMissionDelete;

    private GardenMission _mission;
    /// <summary>
    /// True while an ad or cancel request is in flight. InitWith resets it so a new mission starts
    /// unblocked.
    /// </summary>
    private bool _requestRunning;

    void Awake()
    {
        AdButton.onClick.AddListener(WatchAd);
        CancelButton.onClick.AddListener(CancelMission);
    }

    public void InitWith(GardenMission mission)
    {
        _mission = mission;
        _requestRunning = false;
        UpdateTimer();
    }

    void OnEnable()
    {
        // With zero delay the time is drawn at once. The method is invoked by its name string, so
        // renaming UpdateTimer would stop the ticks without an error.
        InvokeRepeating("UpdateTimer", 0f, 1f);
    }

    void OnDisable()
    {
        CancelInvoke("UpdateTimer");
    }

    private void UpdateTimer()
    {
        // Nothing is drawn before InitWith has run, or after a cancel has cleared the mission.
        if (_mission == null)
        {
            return;
        }

        if (_mission.Ended())
        {
            TimeText.text = FormatTime(TimeSpan.Zero);
            GardenMru mru = GetComponentInParent<GardenMru>();
            if (mru != null)
            {
                mru.SwitchToGift();
            }
            return;
        }

        TimeText.text = FormatTime(_mission.RemainingTime());
        AdButton.interactable = CanWatchAd();
    }

    private static string FormatTime(TimeSpan time)
    {
        // TotalHours is cast rather than wrapped at 24, so 26 h 5 min 9 s shows as 26:05:09.
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    private bool CanWatchAd()
    {
        // Type is stored as a string. Enum.Parse throws if it names no GardenMissionType.
        var type = (GardenMissionType)Enum.Parse(typeof(GardenMissionType), _mission.Type);
        // The ad budget scales with the mission's full duration. For example, a 4 h mission with a
        // MaxAdRate of 1 would allow ads while Ads is below 4.
        double maxAds = GardenMissionUtils.DurationFrom(type).TotalHours * GardenMissionUtils.MaxAdRate;
        return !_requestRunning && _mission.Ads.GetValueOrDefault() < maxAds && AdManager.Instance.IsAdAvailable();
    }

    private void WatchAd()
    {
        if (!CanWatchAd())
        {
            return;
        }

        _requestRunning = true;
        // The mission is captured so the callbacks update the mission the ad was watched for, even
        // if InitWith replaces _mission meanwhile.
        GardenMission mission = _mission;
        // The second callback passed to ShowRewardedVideo only releases the lock; no server call
        // is made on that path.
        AdManager.Instance.ShowRewardedVideo(p =>
        {
            DofusPetsApi.Instance.GardenMissionAd(mission.Uid)
                .OnSuccess(() =>
                {
                    _requestRunning = false;
                    // The server moves the end the same way; the local copy follows it.
                    mission.Ads = mission.Ads.GetValueOrDefault() + 1;
                    mission.End = null;
                    UpdateTimer();
                })
                .OnError(e =>
                {
                    _requestRunning = false;
                    ErrorBox("GardenMissionAdError", e);
                })
                .Call();
        }, () => { _requestRunning = false; });
    }

    private void CancelMission()
    {
        if (_requestRunning || _mission == null)
        {
            return;
        }

        _requestRunning = true;
        GardenMission mission = _mission;
        DofusPetsApi.Instance.GardenMissionDelete(mission.Uid)
            .OnSuccess(() =>
            {
                _requestRunning = false;
                // The mission leaves the manager's shared list before OnMissionDelete fires, so
                // listeners already see it gone.
                GardenMissionManager.Instance.Missions().Remove(mission);
                _mission = null;
                if (OnMissionDelete != null)
                {
                    OnMissionDelete();
                }
            })
            .OnError(e =>
            {
                _requestRunning = false;
                ErrorBox("GardenMissionDeleteError", e);
            })
            .Call();
    }

    private static void ErrorBox(string key, ApiException e)
    {
        Debug.LogWarning("Garden mission request failed : " + e.ErrorCode);

        UiMessageBoxController box = MessageBox2.Instance.Create();
        box.Message.text = TranslationBase.Instance.GetTranslationFor(key) + " (" + e.ErrorCode + ")";
        box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
        box.ScrollIn();
    }
}
