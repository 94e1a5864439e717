/*
 * Fills a ladder list with one entry for each pet returned by the visit-ladder API call. When the
 * list is empty, or the call fails, it shows the no-friend panel instead, and a failure also shows
 * a translated error box. Each created entry's selection button is added to the group. The group
 * is initialised once all entries are in.
 */
using System;
using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Api;
using IO.Swagger.Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

[RequireComponent(typeof(SelectionButtonGroup))]
public class VisitFriendLadderPanel : MonoBehaviour
{
    // PARAMS

    public RectTransform List;
    public VisitFriendLadder FriendPrefab;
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
      DofusPetsApi.Instance.VisitLadder()
            .OnSuccess(ladder =>
            {
              List<Menkoi> pets = ladder.Pets;
              // A count of zero shows the empty panel, and the button group is then never
              // initialised.
              if (pets.Count <= 0)
                NoFriendPanel.SetActive(true);
              else
              {
                NoFriendPanel.SetActive(false);

                pets.ForEach(ToUiFriend);

                // Called only after every entry has been added, so the group starts with the full
                // button list.
                _btnGroup.Init();
              }
            })
            .OnError(e =>
            {
                Debug.LogWarning("Unable to retrieve friends : " + e.ErrorCode);
                NoFriendPanel.SetActive(true);

                UiMessageBoxController box = MessageBox2.Instance.Create();
                // The error code is appended in parentheses after the translated message.
                box.Message.text = TranslationBase.Instance.GetTranslationFor("FriendListLoadError") + " (" + e.ErrorCode + ")";
                box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
                box.ScrollIn();
            })
            .Call();
    }

    private void ToUiFriend(Menkoi menkoi)
    {
        VisitFriendLadder ui = Instantiate(FriendPrefab, List.transform, false);
        // Forces unit scale after parenting the entry into the list.
        ui.transform.localScale = Vector3.one;

        // init
        ui.InitWith(menkoi);

        SelectionButton button = ui.GetComponent<SelectionButton>();
        _btnGroup.Buttons.Add(button);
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
        // Entries are ordered by their own comparison, and sibling order and 1-based rank follow
        // that order. For example, the third entry after sorting moves to index 2 and shows rank
        // 3.
        List<VisitFriendLadder> friends = new List<VisitFriendLadder>(GetComponentsInChildren<VisitFriendLadder>());
        friends.Sort();

        for (int i = 0; i < friends.Count; i++)
        {
            VisitFriendLadder friend = friends[i];
            friend.transform.SetSiblingIndex(i);
            // The player's own pet card gets the same rank when this entry's account matches the
            // current user.
            friend.SetRank(i + 1);

            // my rank
            if (friend.Menkoi.Account == User.Instance.Uid)
                MyPet.SetRank(i + 1);
        }
    }
}
