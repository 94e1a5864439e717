using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pose of the contest photo. Index selects the pose in MenuCamera's tables.
/// </summary>
[RequireComponent(typeof(Button))]
[RequireComponent(typeof(SelectionButton))]
public class SmileyButton : MonoBehaviour
{
    public int Index;

    private Button _button;
    private SelectionButton _selectionButton;

    public Button Button
    {
        get { return _button ?? (_button = GetComponent<Button>()); }
    }

    public SelectionButton SelectionButton
    {
        get { return _selectionButton ?? (_selectionButton = GetComponent<SelectionButton>()); }
    }
}
