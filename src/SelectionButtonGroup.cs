using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A radio group: clicking one of its buttons selects it and deselects the others. Init wires the
/// buttons listed in Buttons and may run again after more were listed; Add lists and wires one.
/// </summary>
public class SelectionButtonGroup : MonoBehaviour
{
    public List<SelectionButton> Buttons = new List<SelectionButton>();

    private readonly List<SelectionButton> _wired = new List<SelectionButton>();

    /// <summary>
    /// Wires the buttons not wired yet and deselects every button but the selected one.
    /// </summary>
    public void Init()
    {
        _wired.RemoveAll(b => b == null);
        foreach (SelectionButton button in Buttons)
        {
            if (button == null)
            {
                continue;
            }
            Wire(button);
            if (!button.IsSelected)
            {
                button.SetSelected(false);
            }
        }
    }

    public void Add(SelectionButton button)
    {
        Buttons.Add(button);
        Wire(button);
        button.SetSelected(false);
    }

    private void Wire(SelectionButton button)
    {
        if (_wired.Contains(button))
        {
            return;
        }
        _wired.Add(button);
        button.OnClicked += Select;
    }

    private void Select(SelectionButton selected)
    {
        // A button removed from the list no longer belongs to the group.
        if (!Buttons.Contains(selected))
        {
            return;
        }
        foreach (SelectionButton button in Buttons)
        {
            if (button != null && button != selected)
            {
                button.SetSelected(false);
            }
        }
        selected.SetSelected(true);
    }
}
