using UnityEngine;

/// <summary>
/// The main HUD's news badge: the number of unread articles.
/// </summary>
public class NewsRedCount : UiRedCount
{
	protected override void Awake()
	{
		base.Awake();
		InvokeRepeating("UpdateCount", 0f, 1f);
	}

	private void UpdateCount()
	{
		int unreadCount = NewsManager.Instance.Unread();
		Cg.alpha = unreadCount > 0 ? 1f : 0f;
		base.Count = unreadCount;
	}
}
