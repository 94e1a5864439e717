using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Root of the gift screen: switches its buttons off while a gift plays and back on after.
/// </summary>
public class GiftRoot : MonoBehaviour
{
    public void SetButtonActive(bool active)
    {
        foreach (Button button in GetComponentsInChildren<Button>())
        {
            button.interactable = active;
        }
    }
}
