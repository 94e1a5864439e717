using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Persistent full-screen cover. FadeIn covers the screen, FadeOut uncovers it; each calls done at
/// the end.
/// </summary>
public class ScreenFader : MonoBehaviour
{
    public static ScreenFader Instance;

    public CanvasGroup Group;

    void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject, true);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        Group.alpha = 0;
    }

    public void FadeIn(float seconds, Action done)
    {
        Group.blocksRaycasts = true;
        Group.DOFade(1f, seconds).OnComplete(() => done());
    }

    public void FadeOut(float seconds, Action done)
    {
        Group.DOFade(0f, seconds).OnComplete(() =>
        {
            Group.blocksRaycasts = false;
            done();
        });
    }
}
