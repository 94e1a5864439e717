/*
 * Counts a fixed demo session down on a persistent singleton and shows the remaining time as text.
 * When time runs out, it waits for any scene load in progress and then loads the demo scene.
 * ResetTimer restarts the count, and Start deactivates the object, so the countdown only runs once
 * something activates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DemoHandler : MonoBehaviour
{
    public static DemoHandler Instance;
    public Text TimerText;

    public const float DemoDuration = 600; // SECONDES

    private float _remainingDuration;

    private bool _durationReached;
    
    private void Awake ()
    {
        if (Instance != null)
        {
            DestroyImmediate(gameObject, true);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Deactivation stops Update, so the timer stays frozen at its full duration until the object
    /// is enabled.
    /// </summary>
    void Start ()
    {
        ResetTimer();
        gameObject.SetActive(false);
    }

    public void ResetTimer()
    {
        _remainingDuration = DemoDuration;
        _durationReached = false;
    }

    private void Update()
    {
        if (_durationReached) return;

        _remainingDuration -= Time.deltaTime;
        UpdateTimer();

        // The flag stops Update, so the end coroutine starts only once until ResetTimer clears it.
        if (_remainingDuration < 0)
        {
            _durationReached = true;
            StartCoroutine(OnTimerEnd());
        }
    }

    public IEnumerator OnTimerEnd()
    {
        while (SceneHandler.LoadingScene)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        
        SceneHandler.Load("Scenes/Demo");
    }

    private void UpdateTimer()
    {
        TimerText.text = GetFormatedTime();
    }

    public string GetFormatedTime()
    {
        float time = _remainingDuration;
        // The cast applies before the division. At 125.7 seconds this gives 2 minutes and 5.7
        // seconds, shown as "02 : 05". At -0.01 seconds it shows "00 : 00".
        int minutes = (int)time / 60;
        time %= 60;
        return (minutes <= 9 ? "0" : "") + minutes + " : " + (time < 10 ? "0" : "") + (int) time;
    }
}
