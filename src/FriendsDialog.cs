using UnityEngine;

/// <summary>
/// The friends screen opened over the main scene. Opening it asks the server for the pending
/// friend requests; the back input destroys the whole dialog.
/// </summary>
public class FriendsDialog : MonoBehaviour
{
    void Awake()
    {
        GlobalInputManager.Instance.OnBack(() => Destroy(gameObject));

        FriendsManager.Instance.Refresh();
    }
}
