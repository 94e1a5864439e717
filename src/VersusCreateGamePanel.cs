/*
 * Creates one selection button per mini game in the library and registers each with the button
 * group. When a button is selected, it plays a panel sound and raises OnGameSelected with its
 * game.
 */
using System;
using Pelnerix.OMG.Audio;
using UnityEngine;

[RequireComponent(typeof(SelectionButtonGroup))]
public class VersusCreateGamePanel : MonoBehaviour
{
	public RectTransform List;
	public VersusCreateGameButton GameButtonPrefab;

	public event Action<MiniGame> OnGameSelected;

	SelectionButtonGroup _btnGroup;

	void Awake()
	{
		_btnGroup = GetComponent<SelectionButtonGroup>();
	}

	void Start()
	{
		MiniGameLibrary.Instance.MiniGameList.MiniGameInfosList.ForEach(AddToList);
		// Init runs after the loop, once every button is already in the group's list.
		_btnGroup.Init();
	}

	void AddToList(MiniGame game)
	{
		var btn = Instantiate(GameButtonPrefab, List.transform, false);
		btn.transform.localScale = Vector3.one;

		btn.Icon.sprite = game.Logo;
		// The name key is built from the id; for example, id 3 gives mini_game_3.
		btn.Name.text = TranslationBase.Instance.GetTranslationFor("mini_game_" + game.Id);

		var sb = btn.GetComponent<SelectionButton>();
		_btnGroup.Buttons.Add(sb);

		sb.OnSelect += () =>
		{
			AudioManager.Play("event:/GUI/GUI_Panel");

			if (OnGameSelected != null)
			{
				OnGameSelected(game);
			}
		};
	}
}
