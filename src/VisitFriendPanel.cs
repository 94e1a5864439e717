/*
 * Fills the friends list from the cached friend list, adding one entry for each friend plus one
 * for the player, built from the player's own name and credential. Friends are shuffled and added
 * one at a time. Each waits for its entry to report that it has loaded before the next is created.
 * Some friends are handed creeps from a budget of ten minus the user's current creeps. When the
 * friend list is empty, only the no-friend panel is shown and no player entry is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Friend = Com.Pelnerix.Dofuspets.Swagger.Model.Friend;
using Random = UnityEngine.Random;

[RequireComponent(typeof(SelectionButtonGroup))]
public class VisitFriendPanel : MonoBehaviour
{
    // PARAMS

    public RectTransform List;
    public VisitFriendFriend FriendPrefab;
    public VisitFriendPet MyPet;

    // IN SCENE

    public GameObject NoFriendPanel;

    // PRIVATE
    private SelectionButtonGroup _btnGroup;

    private void Awake()
    {
        _btnGroup = GetComponent<SelectionButtonGroup>();
    }

    private void Start()
    {
        NetCache.Instance.Friends(result =>
        {
            if (result.Count <= 0)
                NoFriendPanel.SetActive(true);
            else
            {
                NoFriendPanel.SetActive(false);

                StartCoroutine(ToUiFriends(result));
                NetCache.Instance.Credential(User.Instance.Uid, cred =>
                {
                    // The player's entry uses 0 when there is no Pelnerix id, and it is added with
                    // no creeps and no load callback.
                    Friend friend = new Friend
                    {
                        Account = User.Instance.Uid,
                        Pelnerix = cred.Pelnerix ?? 0,
                        NickName = User.Instance.Name,
                    };
                    ToUiFriend(friend, 0);
                });
            }
        }, true);
    }

    private IEnumerator ToUiFriends(IEnumerable<Friend> friends)
    {
        // Budget for this pass. For example, a user with 4 creeps leaves 6 to hand out.
        int creepsRemaining = 10 - User.Instance.Creeps;
        System.Random rnd = new System.Random();
        // Friends are shuffled by ordering them on random keys.
        IOrderedEnumerable<Friend> shuffled = friends.OrderBy(item => rnd.Next());
        Friend lastFriend = shuffled.LastOrDefault();
        Queue<Friend> queue = new Queue<Friend>(shuffled);
        while (queue.Count > 0)
        {
            // Set by the entry's load callback; the loop waits on it before creating the next
            // entry.
            bool loaded = false;
            Friend friend = queue.Dequeue();

            int creeps = 0;

            // Below 2 creeps left in this pass's budget, no friend gets any.
            if (creepsRemaining < 2)
            {
                ToUiFriend(friend, creeps, () => loaded = true);
            }
            else if (friend != lastFriend && Random.Range(0f, 1f) > 0.5f)
            {
                // we don't pop creeps
                ToUiFriend(friend, creeps, () => loaded = true);
            }
            else
            {
                // A friend lands here when the budget is at least 2 and it is either lastFriend or
                // the coin flip did not skip it. The cap is the smaller of the budget and 5. The
                // integer Random.Range excludes its upper bound, so a budget of 6 gives a cap of 5
                // and a draw of 2 to 4.
                int remaining = Mathf.Min(creepsRemaining, 5);
                creeps = Random.Range(2, remaining);
                // The draw comes off the budget, so later friends can fall below 2 and receive
                // none.
                creepsRemaining -= creeps;
                ToUiFriend(friend, creeps, () => loaded = true);
            }
            
            // wait for image loading
            yield return new WaitUntil(() => loaded);
        }
    }

    private void ToUiFriend(Friend friend, int creeps, Action callback = null)
    {
        VisitFriendFriend ui = Instantiate(FriendPrefab, List.transform, false);
        ui.transform.localScale = Vector3.one;

        // init params
        ui.InitWith(friend, creeps, callback);

        SelectionButton button = ui.GetComponent<SelectionButton>();
        // Each entry's selection button joins the group as soon as the entry is created.
        _btnGroup.Add(button);
    }

    public void ChangeCurrentGame(MiniGame game)
    {
        foreach (Transform child in List.transform)
        {
            VersusCreateFriend ui = child.GetComponent<VersusCreateFriend>();
            ui.ChangeCurrentGame(game.Id);
        }
    }

    public void Sort()
    {
        // Entries are sorted by their own comparison, then placed in that sibling order with
        // 1-based ranks. The player's pet card takes the rank of the entry whose account is the
        // current user.
        List<VisitFriendFriend> friends = new List<VisitFriendFriend>(GetComponentsInChildren<VisitFriendFriend>());
        friends.Sort();

        for (int i = 0; i < friends.Count; i++)
        {
            VisitFriendFriend friend = friends[i];
            friend.transform.SetSiblingIndex(i);
            friend.SetRank(i + 1);

            // my rank
            if (friend.Friend.Account == User.Instance.Uid)
                MyPet.SetRank(i + 1);
        }
    }
}
