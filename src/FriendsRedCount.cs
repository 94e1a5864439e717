/*
 * Every second, reads the count of pending friend requests, hides the badge when it is zero and
 * otherwise shows that count.
 */
using UnityEngine;

public class FriendsRedCount : UiRedCount
{
	protected override void Awake()
	{
		base.Awake();
		InvokeRepeating("UpdateFlappy", 0f, 1f);
	}

	private void UpdateFlappy()
	{
		int requestCount = FriendsManager.Instance.Requests().Count;
		if (requestCount <= 0)
		{
			Cg.alpha = 0f;
			return;
		}
		Cg.alpha = 1f;
		base.Count = requestCount;
	}
}
