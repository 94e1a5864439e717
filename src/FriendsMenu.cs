/*
 * Runs a three-tab friends screen in which each tab button opens its own panel and hides the other
 * two. The Open methods play the same menu sound, mark only their own button as selected and set
 * all three panels' visibility. Enabling the component turns pet gestures off and always lands on
 * the friends tab. Disabling turns gestures back on and clears all three selections, but leaves
 * the panels' active states as they were.
 */
using Pelnerix.OMG.Audio;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class FriendsMenu : MonoBehaviour
{
	public Button BtnFriends;
	public Button BtnWaiting;
	public Button BtnSearch;
	public RectTransform PanelFriends;
	public RectTransform PanelWaiting;
	public RectTransform PanelSearch;
	private SelectionButton _selectionFriends;
	private SelectionButton _selectionWaiting;
	private SelectionButton _selectionSearch;

	private void Awake()
	{
		BtnFriends.onClick.AddListener(OpenFriends);
		BtnWaiting.onClick.AddListener(OpenWaiting);
		BtnSearch.onClick.AddListener(OpenSearch);
	}

	private void OnEnable()
	{
		// Gestures stay off only while this menu is enabled; OnDisable turns them back on, so the
		// two calls must stay paired.
		PetGestures.Instance.Activate(false);
		OpenFriends();
	}

	private void OnDisable()
	{
		PetGestures.Instance.Activate(true);
		// Only the selection state is reset here; the next OnEnable decides which panel is shown.
		SelectFriends(false);
		SelectWaiting(false);
		SelectSearch(false);
	}

	public void OpenFriends()
	{
		AudioManager.Play("event:/GUI/GUI_FXFriendMenu");
		SelectFriends(true);
		SelectWaiting(false);
		SelectSearch(false);
		PanelFriends.gameObject.SetActive(true);
		PanelWaiting.gameObject.SetActive(false);
		PanelSearch.gameObject.SetActive(false);
	}

	public void OpenWaiting()
	{
		AudioManager.Play("event:/GUI/GUI_FXFriendMenu");
		SelectFriends(false);
		SelectWaiting(true);
		SelectSearch(false);
		PanelFriends.gameObject.SetActive(false);
		PanelWaiting.gameObject.SetActive(true);
		PanelSearch.gameObject.SetActive(false);
	}

	public void OpenSearch()
	{
		AudioManager.Play("event:/GUI/GUI_FXFriendMenu");
		SelectFriends(false);
		SelectWaiting(false);
		SelectSearch(true);
		PanelFriends.gameObject.SetActive(false);
		PanelWaiting.gameObject.SetActive(false);
		PanelSearch.gameObject.SetActive(true);
	}

	/// <summary>
	/// Looks up the SelectionButton on first use and caches it. The selected tab is made
	/// non-interactable, so clicking the open tab again does nothing; the two methods below follow
	/// the same pattern.
	/// </summary>
	private void SelectFriends(bool selected)
	{
		if (_selectionFriends == null)
		{
			_selectionFriends = BtnFriends.GetComponent<SelectionButton>();
		}
		BtnFriends.interactable = !selected;
		_selectionFriends.SetSelected(selected);
	}

	private void SelectWaiting(bool selected)
	{
		if (_selectionWaiting == null)
		{
			_selectionWaiting = BtnWaiting.GetComponent<SelectionButton>();
		}
		BtnWaiting.interactable = !selected;
		_selectionWaiting.SetSelected(selected);
	}

	private void SelectSearch(bool selected)
	{
		if (_selectionSearch == null)
		{
			_selectionSearch = BtnSearch.GetComponent<SelectionButton>();
		}
		BtnSearch.interactable = !selected;
		_selectionSearch.SetSelected(selected);
	}
}
