/*
 * Polls the pending request count once a second and shows the badge with that count, or hides it
 * by zeroing Cg's alpha when there are none; Count is left unchanged while hidden.
 */
using UnityEngine;

public class FriendsWaitingRedCount : UiRedCount
{
    protected override void Awake()
    {
        base.Awake();

        InvokeRepeating("UpdateFlappy", 0, 1f);
    }

    private void UpdateFlappy()
    {
        var requestCount = FriendsManager.Instance.Requests().Count;
        if (requestCount <= 0)
        {
            Cg.alpha = 0.0f;
        }
        else
        {
            Cg.alpha = 1.0f;
            Count = requestCount;
        }
    }
}
