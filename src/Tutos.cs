using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Persistent. Shows the tutorial bubbles over a grey background. A bubble waits while
/// DisplayTutoLocks is above 0 (a dialog or a scene intro holds it); tapping it closes it and runs
/// its callback.
/// </summary>
public class Tutos : MonoBehaviour
{
    private const int SickTutorial = 4;
    private const int SickTutorialText = 40;

    public static Tutos Instance;
    public static int DisplayTutoLocks;

    public GameObject GreyBackground;
    public Button Bubble;
    public Text BubbleText;

    private readonly Dictionary<string, TutoElement> _elements = new Dictionary<string, TutoElement>();

    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject, true);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        SetGreyBGEnable(false);
        ShowBubble(false);
    }

    public void AddTutoElement(string key, TutoElement element)
    {
        _elements[key] = element;
    }

    public void SetGreyBGEnable(bool enable)
    {
        GreyBackground.SetActive(enable);
    }

    public void SpawnEmpty()
    {
        SetGreyBGEnable(true);
        ShowBubble(false);
    }

    /// <summary>
    /// Shows text "TUTO_{tutoId}" with args, next to the registered element elementKey if given.
    /// </summary>
    public void Spawn(int tutoId, string elementKey, Action callback, params string[] args)
    {
        StartCoroutine(SpawnWhenAllowed(tutoId, elementKey, callback, args));
    }

    /// <summary>
    /// Releases one display lock after the delay.
    /// </summary>
    public void AllowTuto(float delay)
    {
        StartCoroutine(Unlock(delay));
    }

    public void OnSick()
    {
        if (DisplayTutoLocks > 0) return;
        User.Instance.ShowTutorial(SickTutorial, SickTutorialText, () => User.Instance.UnlockTuto(SickTutorial));
    }

    private IEnumerator Unlock(float delay)
    {
        yield return new WaitForSeconds(delay);
        DisplayTutoLocks = Math.Max(0, DisplayTutoLocks - 1);
    }

    private IEnumerator SpawnWhenAllowed(int tutoId, string elementKey, Action callback, string[] args)
    {
        yield return new WaitUntil(() => DisplayTutoLocks <= 0);
        SetGreyBGEnable(true);
        BubbleText.text = TranslationBase.Instance.GetTranslationFor("TUTO_" + tutoId, args);
        TutoElement element;
        if (elementKey != null && _elements.TryGetValue(elementKey, out element) && element != null)
        {
            Bubble.transform.position = element.transform.position;
        }
        ShowBubble(true);
        Bubble.onClick.RemoveAllListeners();
        Bubble.onClick.AddListener(() =>
        {
            ShowBubble(false);
            SetGreyBGEnable(false);
            if (callback != null) callback();
        });
    }

    private void ShowBubble(bool show)
    {
        Bubble.gameObject.SetActive(show);
        BubbleText.gameObject.SetActive(show);
    }
}
