/*
 * Counts a duration down once per second, writing it as days, hours, minutes and seconds through a
 * translation format, and hides its object when time runs out.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShopTimerWarning : MonoBehaviour
{
    public GameObject TimerRoot;
    public Text TimerLabel;
    private TimeSpan _duration;

    public void SetDuration(double duration)
    {
        _duration = TimeSpan.FromSeconds(duration);
        StartCoroutine(UpdateTime());
    }

    private IEnumerator UpdateTime()
    {
        while (true)
        {
            // A duration already at or below zero hides the object before any label is written;
            // for example, 2.5 s shows 2, 1, 0, then hides.
            if (_duration.TotalSeconds <= 0)
            {
                gameObject.SetActive(false);
                yield break;
            }

            TimerLabel.text = TranslationBase.Instance.GetTranslationFor("FormatedDayHourMinuteSecond",
                _duration.Days,
                _duration.Hours,
                _duration.Minutes,
                _duration.Seconds);

            yield return new WaitForSeconds(1);

            _duration = _duration.Subtract(TimeSpan.FromSeconds(1));
        }
    }
}
