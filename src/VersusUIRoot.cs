/*
 * Holds inspector references to the versus root object and its timer label.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersusUIRoot : MonoBehaviour
{
	[Header("Versus")] public GameObject VersusRoot;
	public Text VersusTimerLabel;
}
