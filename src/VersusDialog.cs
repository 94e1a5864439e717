/*
 * Destroys this dialog's object when the back input fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersusDialog : MonoBehaviour
{
	void Awake()
	{
		GlobalInputManager.Instance.OnBack(() => Destroy(gameObject));
	}
}
