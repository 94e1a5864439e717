/*
 * Lists pending friend requests as rows under List and lets the player accept or refuse each one.
 * OnEnable rebuilds everything from FriendsManager.Instance.Requests(): it clears the old rows and
 * button registrations, creates one row per request, and registers each row's SelectionButton with
 * the sibling SelectionButtonGroup. Accept and Refuse send the row's id to DofusPetsApi. On
 * success they remove the row and the request from the manager's list, show NoRequestPanel once
 * the last row goes, and show a green confirmation box. On error they log the code and show a red
 * error box.
 */
using Com.Pelnerix.Dofuspets.Swagger.Api;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Api;
using UnityEngine;

[RequireComponent(typeof(SelectionButtonGroup))]
public class FriendsWaitingPanel : MonoBehaviour
{
	public RectTransform List;
	public FriendsWaitingFriend RequestPrefab;
	public GameObject NoRequestPanel;

	private SelectionButtonGroup _btnGroup;

	#region Unity
	private void Awake()
	{
		_btnGroup = GetComponent<SelectionButtonGroup>();
	}

	private void OnEnable()
	{
		// Clear
		foreach (Transform friendTransform in List.transform)
		{
			// Destroy is deferred to the end of the frame, so these old rows still count as
			// children while the new ones are added below.
			Destroy(friendTransform.gameObject);
		}

		// Emptied so the group never holds buttons from destroyed rows; it is refilled by ToUi
		// before Init runs.
		_btnGroup.Buttons.Clear();

		var requests = FriendsManager.Instance.Requests();
		if (requests.Count <= 0)
		{
			NoRequestPanel.SetActive(true);
		}
		else
		{
			NoRequestPanel.SetActive(false);
			requests.ForEach(ToUi);
			// Init runs only when at least one row exists; with no requests the group is left
			// empty and not initialised.
			_btnGroup.Init();
		}
	}
	#endregion

	#region Receive Request
	private void ToUi(Friend friend)
	{
		var uiFriend = Instantiate(RequestPrefab, List.transform, false);
		uiFriend.transform.localScale = Vector3.one;
		uiFriend.InitWith(friend);

		#region Events

		// Each handler captures its own uiFriend, so pressing a row's button acts on that row
		// only.
		uiFriend.OnAccept += () => { Accept(uiFriend); };
		uiFriend.OnRefuse += () => { Refuse(uiFriend); };
		#endregion

		_btnGroup.Buttons.Add(uiFriend.GetComponent<SelectionButton>());
	}

	private void Accept(FriendsWaitingFriend friend)
	{
		// A null id is sent as 0 by GetValueOrDefault.
		DofusPetsApi.Instance.FriendAccept(friend.Friend.Pelnerix.GetValueOrDefault())
			.OnSuccess(() =>
				{
					// The row is gone if the panel was rebuilt while the call was pending.
					if (friend)
					{
						_btnGroup.Buttons.Remove(friend.GetComponent<SelectionButton>());
						Destroy(friend.gameObject);
					}
					// The request leaves the manager's list even if the row was already destroyed,
					// so the list stays in step with the server.
					FriendsManager.Instance.Requests().Remove(friend.Friend);
					// Because Destroy is deferred, the row just removed is still a child here; a
					// count of 1 means it was the last one.
					if (List.transform.childCount <= 1)
					{
						NoRequestPanel.SetActive(true);
					}

					var messageBox = MessageBox2.Instance
						.Create(MessageBox2.BoxType.Default);
					messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("FriendRequestAccepted");
					messageBox.SetDefaultButton(UiMessageBoxController.Color.Green,
							TranslationBase.Instance.GetTranslationFor("OK"), null);
					messageBox.ScrollIn();
				})
			.OnError(e =>
				{
					Debug.LogWarning("Unable to accept request : " + e.ErrorCode);
					var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
					messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("FriendAcceptError");
					messageBox.SetDefaultButton(UiMessageBoxController.Color.Red,
						TranslationBase.Instance.GetTranslationFor("OK"), null);
					messageBox.ScrollIn();
				}).Call();
	}

	private void Refuse(FriendsWaitingFriend friend)
	{
		DofusPetsApi.Instance.FriendRefuse(friend.Friend.Pelnerix.GetValueOrDefault())
			.OnSuccess(() =>
				{
					// The row is gone if the panel was rebuilt while the call was pending.
					if (friend)
					{
						_btnGroup.Buttons.Remove(friend.GetComponent<SelectionButton>());
						Destroy(friend.gameObject);
					}
					FriendsManager.Instance.Requests().Remove(friend.Friend);
					if (List.transform.childCount <= 1)
					{
						NoRequestPanel.SetActive(true);
					}

					var messageBox = MessageBox2.Instance
						.Create(MessageBox2.BoxType.Default);
					messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("FriendRefused");
					messageBox.SetDefaultButton(UiMessageBoxController.Color.Green,
							TranslationBase.Instance.GetTranslationFor("OK"), null);
					messageBox.ScrollIn();
				})
			.OnError(e =>
				{
					Debug.LogWarning("Unable to refuse request : " + e.ErrorCode);
					var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
					messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("FriendRefusedError");
					messageBox.SetDefaultButton(UiMessageBoxController.Color.Red,
						TranslationBase.Instance.GetTranslationFor("OK"), null);
					messageBox.ScrollIn();
				}).Call();
	}
	#endregion
}
