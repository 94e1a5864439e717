/*
 * Clicking the attached Button creates a new shop instance from GameHandler's ShopPrefab each
 * time.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonShop : MonoBehaviour
{
	private void Awake()
	{
		GetComponent<Button>().onClick.AddListener(OpenShop);
	}

	private static void OpenShop()
	{
		Object.Instantiate(GameHandler.Instance.ShopPrefab);
	}
}
