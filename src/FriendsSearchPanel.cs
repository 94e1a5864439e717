/*
 * Runs the friend-search tab, which offers three sources: a name search, the player's Facebook
 * friends and the player's game friends. Each search first clears the list and hides the no-friend
 * panel, then creates one prefab row per result under FriendList and registers its SelectionButton
 * with the group. Facebook and game results arrive one credential call at a time, so each row
 * re-initialises the group when it is added. Every row's invite button sends a friend invitation,
 * and the static SuccessBox and ErrorBox report the outcome.
 */
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class FriendsSearchPanel : MonoBehaviour
{
	public InputField SearchField;
	public Button SearchButton;
	public Button FacebookButton;
	public Button DofusButton;
	public RectTransform FriendList;
	public FriendsSearchFriend PelnerixFriendPrefab;
	public FriendsSearchFacebookFriend FacebookFriendPrefab;
	public FriendsSearchDofusFriend DofusFriendPrefab;
	public GameObject NoFriendPanel;
	/// <summary>
	/// Holds the SelectionButtons of the current rows; ClearAll empties it along with the rows.
	/// </summary>
	private SelectionButtonGroup _btnGroup;

	private void Awake()
	{
		SearchButton.onClick.AddListener(delegate
		{
			PelnerixSearch(SearchField.text);
		});
		FacebookButton.onClick.AddListener(FacebookSearch);
		DofusButton.onClick.AddListener(DofusSearch);
		_btnGroup = GetComponent<SelectionButtonGroup>();
	}

	private void OnEnable()
	{
		// Each time the tab opens, it starts with an empty query and no results.
		SearchField.text = string.Empty;
		ClearAll();
	}

	private void OnDisable()
	{
		ClearAll();
	}

	private void ClearAll()
	{
		// The group is emptied before the rows are destroyed, so it keeps no references to removed
		// buttons.
		_btnGroup.Buttons.Clear();
		foreach (Transform item in FriendList.transform)
		{
			// Unity's Destroy takes effect at the end of the frame, so the old rows are still
			// children until then.
			Object.Destroy(item.gameObject);
		}
	}

	private void PelnerixSearch(string fName)
	{
		ClearAll();
		NoFriendPanel.SetActive(false);
		// Leading and trailing spaces are trimmed from the query. An empty result shows the
		// no-friend panel, and an API error shows it too, along with a message box that includes
		// the error code.
		DofusPetsApi.Instance.FriendsFind(fName.Trim()).OnSuccess(delegate(List<Friend> result)
		{
			if (result.Count <= 0)
			{
				NoFriendPanel.SetActive(true);
			}
			else
			{
				result.ForEach(ToUiFriend);
				// All rows exist at this point, so the group is initialised once for the whole
				// batch.
				_btnGroup.Init();
			}
		}).OnError(delegate(IO.Swagger.Client.ApiException e)
		{
			Debug.LogWarning("Unable to find friends : " + e.ErrorCode);
			NoFriendPanel.SetActive(true);
			UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
			uiMessageBoxController.Message.text = TranslationBase.Instance.GetTranslationFor("SearchFriendError") + " (" + e.ErrorCode + ")";
			uiMessageBoxController.SetDefaultButton(UiMessageBoxController.Color.Red, "OK");
			uiMessageBoxController.ScrollIn();
		})
			.Call();
	}

	private void ToUiFriend(Friend friend)
	{
		// The prefab is placed under the list with worldPositionStays false, and its scale is then
		// reset to one.
		FriendsSearchFriend uiFriend = Object.Instantiate(PelnerixFriendPrefab, FriendList.transform, false);
		uiFriend.transform.localScale = Vector3.one;
		uiFriend.InitWith(friend);
		uiFriend.InviteButton.onClick.AddListener(delegate
		{
			// The Pelnerix id is read when the button is clicked; a missing id is sent as 0.
			Invite(uiFriend.Friend.Pelnerix.GetValueOrDefault());
		});
		_btnGroup.Buttons.Add(uiFriend.GetComponent<SelectionButton>());
	}

	private void FacebookSearch()
	{
		ClearAll();
		NoFriendPanel.SetActive(false);
		// The friend list is requested only after Facebook login succeeds; a failed login shows
		// the no-friend panel.
		FacebookManager.Login(FacebookGetFriends, delegate
		{
			NoFriendPanel.SetActive(true);
		});
	}

	private void FacebookGetFriends()
	{
		Fcb.Instance.Friends().OnSuccess(delegate(Dictionary<string, object> dic)
		{
			// A missing or empty "data" list counts as having no friends.
			List<object> list = dic["data"] as List<object>;
			if (list == null || list.IsEmpty())
			{
				NoFriendPanel.SetActive(true);
			}
			else
			{
				list.ForEach(delegate(object u)
				{
					Dictionary<string, object> dictionary = u as Dictionary<string, object>;
					if (dictionary != null)
					{
						string facebookId = dictionary["id"] as string;
						// One credential request is made for each Facebook friend. Rows appear in
						// the order the replies arrive. A failed lookup adds no row and shows no
						// message, and entries that are not dictionaries are skipped.
						DofusPetsApi.Instance.CredGetFacebook(facebookId).OnSuccess(delegate(Credential result)
						{
							ToFacebookUiFriend(dictionary, result);
						}).Call();
					}
				});
			}
		}).Onerror(delegate
		{
			Debug.LogWarning("Unable to retrieve Facebook friends");
			NoFriendPanel.SetActive(true);
			UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
			uiMessageBoxController.Message.text = TranslationBase.Instance.GetTranslationFor("FriendListLoadError");
			uiMessageBoxController.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
			uiMessageBoxController.ScrollIn();
		}).Call();
	}

	private void ToFacebookUiFriend(Dictionary<string, object> user, Credential result)
	{
		FriendsSearchFacebookFriend uiFriend = Object.Instantiate(FacebookFriendPrefab, FriendList.transform, false);
		uiFriend.transform.localScale = Vector3.one;
		uiFriend.InitWith(user, result);
		uiFriend.InviteButton.onClick.AddListener(delegate
		{
			Invite(result.Pelnerix.GetValueOrDefault());
		});
		_btnGroup.Buttons.Add(uiFriend.GetComponent<SelectionButton>());
		// Each row arrives separately, so the group is re-initialised after every addition.
		_btnGroup.Init();
	}

	private void DofusSearch()
	{
		ClearAll();
		NoFriendPanel.SetActive(false);
		PelnerixApi.Instance.GameFriends().OnSuccess(delegate(global::Com.Pelnerix.Haapi.Swagger.Api.RGameApi<List<global::Com.Pelnerix.Haapi.Swagger.Model.GameFriendModel>> list)
		{
			List<global::Com.Pelnerix.Haapi.Swagger.Model.GameFriendModel> data = list.Data;
			if (data.IsEmpty())
			{
				NoFriendPanel.SetActive(true);
			}
			else
			{
				// Each friendship keeps the account that is not the player's own, and duplicates
				// are then dropped. With own id 10, the pairs (10→20), (30→10) and (10→20) give
				// [20, 30]. A missing from-account never equals the player's id, so that entry
				// yields 0.
				List<long> accounts = (from friend in data
					select (friend.FriendFromAccount != PelnerixAccount.Instance.Id()) ? friend.FriendFromAccount.GetValueOrDefault() : friend.FriendToAccount.GetValueOrDefault()).Distinct().ToList();
				if (accounts.IsEmpty())
				{
					NoFriendPanel.SetActive(true);
				}
				else
				{
					accounts.ForEach(delegate(long account)
					{
						DofusPetsApi.Instance.CredGetPelnerix(account).OnSuccess(ToDofusUiFriend).Call();
					});
				}
			}
		}).OnError(delegate(IO.Swagger.Client.ApiException e)
		{
			Debug.LogWarning("Unable to find Dofus friends : " + e.ErrorCode);
			NoFriendPanel.SetActive(true);
			UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
			uiMessageBoxController.Message.text = TranslationBase.Instance.GetTranslationFor("SearchFriendError") + "(" + e.ErrorCode + ")";
			uiMessageBoxController.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
			uiMessageBoxController.ScrollIn();
		})
			.Call();
	}

	private void ToDofusUiFriend(Credential result)
	{
		FriendsSearchDofusFriend uiFriend = Object.Instantiate(DofusFriendPrefab, FriendList.transform, false);
		uiFriend.transform.localScale = Vector3.one;
		uiFriend.InitWith(result);
		uiFriend.InviteButton.onClick.AddListener(delegate
		{
			Invite(result.Pelnerix.GetValueOrDefault());
		});
		_btnGroup.Buttons.Add(uiFriend.GetComponent<SelectionButton>());
		_btnGroup.Init();
	}

	/// <summary>
	/// Shared by all three row types; a success shows SuccessBox and a failure goes to ErrorBox.
	/// </summary>
	private static void Invite(long pelnerixAccount)
	{
		DofusPetsApi.Instance.FriendInvite(pelnerixAccount).OnSuccess(SuccessBox).OnError(ErrorBox)
			.Call();
	}

	public static void SuccessBox()
	{
		UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
		uiMessageBoxController.Message.text = TranslationBase.Instance.GetTranslationFor("InvitationSent");
		uiMessageBoxController.SetDefaultButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"));
		uiMessageBoxController.ScrollIn();
	}

	public static void ErrorBox(IO.Swagger.Client.ApiException e)
	{
		Debug.LogWarning("[FRIEND INVITE] error : " + e.ErrorCode);
		// For error code 602, the error body is deserialized as an ErrorRelation and its Reason is
		// appended to the message. Every other code shows a generic failure message.
		if (e.ErrorCode == 602)
		{
			ErrorRelation errorRelation = (ErrorRelation)DofusPetsApi.Instance.ApiClient.Deserialize((string)e.ErrorContent, typeof(ErrorRelation));
			UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
			uiMessageBoxController.Message.text = TranslationBase.Instance.GetTranslationFor("InvitationErrorCause") + errorRelation.Reason;
			uiMessageBoxController.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
			uiMessageBoxController.ScrollIn();
		}
		else
		{
			UiMessageBoxController uiMessageBoxController = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
			uiMessageBoxController.Message.text = TranslationBase.Instance.GetTranslationFor("InvitationSentError");
			uiMessageBoxController.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
			uiMessageBoxController.ScrollIn();
		}
	}
}
