/*
 * Shows a retry panel and hands each choice to the callbacks given in InitWith. InitWith must run
 * before ScrollIn, since it sets the text, cost, gem gain and callbacks that the availability
 * checks and click handlers read. A way already taken is hidden. A way that cannot be paid for now
 * (gems) or has no ad loaded is shown but disabled. Clicks recheck availability before acting, and
 * every exit hides the panel before invoking its callback.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Retry panel: play again for gems or after an ad, or quit. Each way can be used once until
/// Clear; the panel itself spends the gems. Gems just won (gemGain) cannot pay for the retry,
/// since the retry takes them back.
/// </summary>
public class RelaunchHandler : MonoBehaviour
{
    public Text BodyText;
    public Button GemsButton;
    public Text GemsCostText;
    public Button AdButton;
    public Button QuitButton;
    public Image QuitImage;
    public Sprite QuitSprite;
    public RectTransform Panel;

    private int _gemCost;
    /// <summary>
    /// Subtracted from the balance before it is compared with _gemCost.
    /// </summary>
    private int _gemGain;
    private Action _onGems;
    private Action _onAd;
    private Action _onQuit;
    /// <summary>
    /// Ways already taken. Only Clear empties it, and a failed ad takes its own entry back out.
    /// </summary>
    private readonly HashSet<RelaunchType> _usedTypes = new HashSet<RelaunchType>();

    private void Awake()
    {
        GemsButton.onClick.AddListener(OnGemsClick);
        AdButton.onClick.AddListener(OnAdClick);
        QuitButton.onClick.AddListener(OnQuitClick);
        // Hidden from the start; ScrollIn shows it.
        gameObject.SetActive(false);
    }

    public void InitWith(string body, int gemCost, Action onGems, Action onAd, Action onQuit, int gemGain)
    {
        BodyText.text = body;
        _gemCost = gemCost;
        _gemGain = gemGain;
        _onGems = onGems;
        _onAd = onAd;
        _onQuit = onQuit;
        GemsCostText.text = gemCost.ToString();
    }

    public bool HasAvailableRelaunchType()
    {
        // Quit is always possible and is not counted here.
        return IsAvailable(RelaunchType.Gems) || IsAvailable(RelaunchType.Ad);
    }

    private bool IsAvailable(RelaunchType type)
    {
        if(_usedTypes.Contains(type))
        {
            return false;
        }

        if(type == RelaunchType.Gems)
        {
            // Example: 50 gems, gemGain 20 and cost 30 give 50 - 20 = 30 ≥ 30, so gems are
            // available. With gemGain 21 they are not.
            return User.Instance != null && User.Instance.Gems - _gemGain >= _gemCost;
        }

        return AdManager.Instance != null && AdManager.Instance.IsAdAvailable();
    }

    public void ScrollIn()
    {
        gameObject.SetActive(true);
        GemsButton.gameObject.SetActive(!_usedTypes.Contains(RelaunchType.Gems));
        GemsButton.interactable = IsAvailable(RelaunchType.Gems);
        AdButton.gameObject.SetActive(!_usedTypes.Contains(RelaunchType.Ad));
        AdButton.interactable = IsAvailable(RelaunchType.Ad);
        // Grows from nothing to full size in 0.3 s with an overshoot.
        Panel.localScale = Vector3.zero;
        Panel.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }

    public void SetQuitSprite()
    {
        QuitImage.sprite = QuitSprite;
    }

    /// <summary>
    /// Makes every way available again.
    /// </summary>
    public void Clear()
    {
        _usedTypes.Clear();
    }

    private void OnGemsClick()
    {
        if(!IsAvailable(RelaunchType.Gems))
        {
            return;
        }

        // Marked used before the gems are spent, so this way cannot be taken twice.
        _usedTypes.Add(RelaunchType.Gems);
        User.Instance.Gems -= _gemCost;
        SaveManager.Instance.SaveAccount();
        Hide();
        _onGems();
    }

    private void OnAdClick()
    {
        if(!IsAvailable(RelaunchType.Ad))
        {
            return;
        }

        // Marked before the video plays, so a second click while it plays is refused. The second
        // callback removes the mark so the ad can be tried again. Only the first callback hides
        // the panel and calls _onAd.
        _usedTypes.Add(RelaunchType.Ad);
        AdManager.Instance.ShowRewardedVideo(placement =>
        {
            Hide();
            _onAd();
        }, () => { _usedTypes.Remove(RelaunchType.Ad); });
    }

    private void OnQuitClick()
    {
        Hide();
        _onQuit();
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}
