/*
 * Holds the Text that a tooltip stat pane writes its value into.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiItemTooltipCharac : MonoBehaviour
{
    public Text Value;
}
