/*
 * Runs a three-tab versus menu: create, waiting and results. Each Open method plays its sound,
 * marks its own tab as selected and non-clickable, clears the other two tabs, and shows only its
 * own panel. Enabling the menu turns pet gestures off and opens the create tab. Disabling turns
 * gestures back on and clears every tab's selection, so the next enable starts again from create.
 */
using Pelnerix.OMG.Audio;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class VersusMenuController : MonoBehaviour
{
	public Button BtnCreate;
	public Button BtnWaiting;
	public Button BtnResults;

	public RectTransform PanelCreate;
	public RectTransform PanelWaiting;
	public RectTransform PanelResults;

	SelectionButton _selectionCreate;
	SelectionButton _selectionWaiting;
	SelectionButton _selectionResults;

	void Awake()
	{
		BtnCreate.onClick.AddListener(OpenCreate);
		BtnWaiting.onClick.AddListener(OpenWaiting);
		BtnResults.onClick.AddListener(OpenResults);
	}

	void OnEnable()
	{
		PetGestures.Instance.Activate(false);

		OpenCreate();
	}

	void OnDisable()
	{
		PetGestures.Instance.Activate(true);

		// All three tabs are deselected so none stays marked while the menu is hidden.
		SelectCreate(false);
		SelectWaiting(false);
		SelectResults(false);
	}

	public void OpenCreate()
	{
		AudioManager.Play("event:/GUI/GUI_ChooseOpponent");

		SelectCreate(true);
		SelectWaiting(false);
		SelectResults(false);

		PanelCreate.gameObject.SetActive(true);
		PanelWaiting.gameObject.SetActive(false);
		PanelResults.gameObject.SetActive(false);
	}

	public void OpenWaiting()
	{
		AudioManager.Play("event:/GUI/GUI_Challenge");

		SelectCreate(false);
		SelectWaiting(true);
		SelectResults(false);

		PanelCreate.gameObject.SetActive(false);
		PanelWaiting.gameObject.SetActive(true);
		PanelResults.gameObject.SetActive(false);
	}

	public void OpenResults()
	{
		AudioManager.Play("event:/GUI/GUI_Result");

		SelectCreate(false);
		SelectWaiting(false);
		SelectResults(true);

		PanelCreate.gameObject.SetActive(false);
		PanelWaiting.gameObject.SetActive(false);
		PanelResults.gameObject.SetActive(true);
	}

	void SelectCreate(bool selected)
	{
		// The SelectionButton is fetched on first use and then cached; the same pattern is used
		// for all three tabs.
		if (_selectionCreate == null) _selectionCreate = BtnCreate.GetComponent<SelectionButton>();

		// A selected tab is not interactable, so clicking the already open tab does nothing.
		BtnCreate.interactable = !selected;
		_selectionCreate.SetSelected(selected);
	}

	void SelectWaiting(bool selected)
	{
		if (_selectionWaiting == null) _selectionWaiting = BtnWaiting.GetComponent<SelectionButton>();

		BtnWaiting.interactable = !selected;
		_selectionWaiting.SetSelected(selected);
	}

	void SelectResults(bool selected)
	{
		if (_selectionResults == null) _selectionResults = BtnResults.GetComponent<SelectionButton>();

		BtnResults.interactable = !selected;
		_selectionResults.SetSelected(selected);
	}
}
