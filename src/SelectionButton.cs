using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Selected state of a tab or list row. SetSelected raises OnSelect or OnDeSelect; a click on the
/// Button beside it is reported to its SelectionButtonGroup, which selects it alone.
/// </summary>
[RequireComponent(typeof(Button))]
public class SelectionButton : MonoBehaviour
{
    public event Action OnSelect;
    public event Action OnDeSelect;

    /// <summary>
    /// Raised by a click on the button; the group listens to it.
    /// </summary>
    public event Action<SelectionButton> OnClicked;

    public bool IsSelected { get; private set; }

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            if (OnClicked != null)
            {
                OnClicked(this);
            }
        });
    }

    public void SetSelected(bool selected)
    {
        IsSelected = selected;
        if (selected)
        {
            if (OnSelect != null)
            {
                OnSelect();
            }
        }
        else
        {
            if (OnDeSelect != null)
            {
                OnDeSelect();
            }
        }
    }
}
