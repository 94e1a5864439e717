/*
 * Builds the friend list used to create a versus match from the cached friends, or shows the
 * no-friend panel when that list is empty. Rows are made one at a time, and each must finish
 * loading before the next one is created. The chosen game is stored, pushed to every existing row,
 * and given to each new row. A row's create click is raised again here together with its friend.
 */
using System;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SelectionButtonGroup))]
public class VersusCreateFriendPanel : MonoBehaviour
{
	public RectTransform List;
	public VersusCreateFriend FriendPrefab;
	public GameObject NoFriendPanel;

	public event Action<Friend> OnCreateVersus;

	SelectionButtonGroup _btnGroup;
	int? _game;

	void Awake()
	{
		_btnGroup = GetComponent<SelectionButtonGroup>();
	}

	void Start()
	{
		NetCache.Instance.Friends(result =>
		{
			if (result.Count <= 0)
			{
				NoFriendPanel.SetActive(true);
			}
			else
			{
				NoFriendPanel.SetActive(false);
				StartCoroutine(ToUiFriends(result));
			}
		}, true);
	}

	IEnumerator ToUiFriends(IEnumerable<Friend> friends)
	{
		var queue = new Queue<Friend>(friends);
		while (queue.Count > 0)
		{
			var loaded = false;
			ToUiFriend(queue.Dequeue(), () =>
			{
				loaded = true;
			});

			// The next row is made only after the previous row's callback sets loaded, so row
			// loads never overlap.
			yield return new WaitUntil(() => loaded);
		}
	}

	void ToUiFriend(Friend friend, Action callback)
	{
		var ui = Instantiate(FriendPrefab, List.transform, false);
		ui.transform.localScale = Vector3.one;
		// A row made after a game was chosen shows that game once loaded.
		if (_game != null) ui.ChangeCurrentGame(_game.Value);

		ui.InitWith(friend, callback);
		ui.OnCreateVersus += () =>
		{
			// The friend is captured in this closure because the row's event carries no argument.
			if (OnCreateVersus != null) OnCreateVersus(friend);
		};

		var sb = ui.GetComponent<SelectionButton>();
		_btnGroup.Add(sb);
	}

	public void ChangeCurrentGame(MiniGame game)
	{
		_game = game.Id;
		foreach (Transform child in List.transform)
		{
			var ui = child.GetComponent<VersusCreateFriend>();
			ui.ChangeCurrentGame(game.Id);
		}
	}
}
