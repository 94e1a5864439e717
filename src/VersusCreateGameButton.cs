/*
 * Holds the icon and name references for one mini-game selection button.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SelectionButton))]
public class VersusCreateGameButton : MonoBehaviour
{
	public Image Icon;
	public Text Name;
}
