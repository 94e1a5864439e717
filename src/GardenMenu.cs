/*
 * Two-tab switch for the garden dialog. Enabling it wires the Garden and Actions buttons and opens
 * the Garden tab; disabling it unwires them and clears both highlights. Opening a tab marks its
 * button selected and non-interactable, does the reverse for the other button, and then tells the
 * parent GardenDialog to change mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class GardenMenu : MonoBehaviour
{
    public Button BtnGarden;
    public Button BtnActions;

    private SelectionButton _selectionGarden;
    private SelectionButton _selectionActions;
    private GardenDialog    _gardenDialog;

    void Awake()
    {
        _gardenDialog = GetComponentInParent<GardenDialog>();
    }

    /// <summary>
    /// Listeners are added here and removed in OnDisable, so repeated enable cycles never stack
    /// duplicate handlers.
    /// </summary>
    void OnEnable()
    {
        BtnGarden.onClick.AddListener(OpenGarden);
        BtnActions.onClick.AddListener(OpenActions);

        OpenGarden();
    }

    void OnDisable()
    {
        BtnGarden.onClick.RemoveListener(OpenGarden);
        BtnActions.onClick.RemoveListener(OpenActions);

        SelectGarden(false);
        SelectActions(false);
    }

    public void OpenGarden()
    {
        SelectGarden(true);
        SelectActions(false);

        _gardenDialog.SwitchToGarden();
    }

    public void OpenActions()
    {
        SelectGarden(false);
        SelectActions(true);

        _gardenDialog.SwitchToActions();
    }

    /// <summary>
    /// The SelectionButton is looked up on the first call and cached for later calls.
    /// </summary>
    private void SelectGarden(bool selected)
    {
        if (_selectionGarden == null)
        {
            _selectionGarden = BtnGarden.GetComponent<SelectionButton>();
        }

        BtnGarden.interactable = !selected;
        _selectionGarden.SetSelected(selected);
    }

    private void SelectActions(bool selected)
    {
        if (_selectionActions == null)
        {
            _selectionActions = BtnActions.GetComponent<SelectionButton>();
        }

        BtnActions.interactable = !selected;
        _selectionActions.SetSelected(selected);
    }
}
