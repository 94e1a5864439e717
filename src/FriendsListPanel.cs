/*
 * Rebuilds the friend rows from a forced network fetch each time the panel is enabled, and tears
 * them down on disable. Each row's Delete event calls the server. On success the row leaves the
 * selection group and is destroyed, and the friend list is fetched again to refresh the
 * empty-state panel. The selection group's button list is kept in step with the rows that are
 * instantiated.
 */
using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Client;
using UnityEngine;

/// <summary>
/// The friends tab: every enable reloads the friend list from the server and shows one row per
/// friend, or NoFriendPanel. A selected row can delete that friend.
/// </summary>
[RequireComponent(typeof(SelectionButtonGroup))]
public class FriendsListPanel : MonoBehaviour
{
    public RectTransform FriendList;
    public FriendsListFriend FriendPrefab;
    public GameObject NoFriendPanel;

    private SelectionButtonGroup _btnGroup;

    void Awake()
    {
        _btnGroup = GetComponent<SelectionButtonGroup>();
    }

    void OnEnable()
    {
        // Rows are cleared before the fetch returns, so stale entries never show during the wait.
        ClearAll();
        NoFriendPanel.SetActive(false);
        NetCache.Instance.Friends(friends =>
        {
            // The callback may arrive after the panel was destroyed or disabled. Unity's
            // overloaded == makes this == null true for a destroyed component.
            if (this == null || !isActiveAndEnabled) return;
            ClearAll();
            NoFriendPanel.SetActive(friends.Count <= 0);
            friends.ForEach(ToUiFriend);
            // Init runs after every row's SelectionButton has been added, so the group sees the
            // full set.
            _btnGroup.Init();
        }, true);
    }

    void OnDisable()
    {
        ClearAll();
    }

    void ClearAll()
    {
        _btnGroup.Buttons.Clear();
        foreach (Transform item in FriendList.transform)
        {
            Destroy(item.gameObject);
        }
    }

    void ToUiFriend(Friend friend)
    {
        FriendsListFriend ui = Instantiate(FriendPrefab, FriendList.transform, false);
        ui.transform.localScale = Vector3.one;
        ui.InitWith(friend);
        ui.Delete += () => DeleteFriend(ui);
        _btnGroup.Buttons.Add(ui.GetComponent<SelectionButton>());
    }

    void DeleteFriend(FriendsListFriend ui)
    {
        Friend friend = ui.Friend;
        DofusPetsApi.Instance.FriendDelete(friend.Pelnerix.GetValueOrDefault())
            .OnSuccess(() =>
            {
                // The row may already be gone, for example destroyed by ClearAll on disable,
                // before the server answers.
                if (ui != null)
                {
                    _btnGroup.Buttons.Remove(ui.GetComponent<SelectionButton>());
                    Destroy(ui.gameObject);
                }
                // The cached list is reloaded so the other screens forget this friend too.
                NetCache.Instance.Friends(friends =>
                {
                    if (this != null && isActiveAndEnabled) NoFriendPanel.SetActive(friends.Count <= 0);
                }, true);
            })
            .OnError(ErrorBox)
            .Call();
    }

    static void ErrorBox(ApiException e)
    {
        Debug.LogWarning("Unable to delete friend : " + e.ErrorCode);
        UiMessageBoxController box = MessageBox2.Instance.Create();
        box.Message.text = TranslationBase.Instance.GetTranslationFor("FriendDeleteError") + " (" + e.ErrorCode + ")";
        box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
        box.ScrollIn();
    }
}
