/*
 * Sets up the purchase feedback visual: the item icon, the matching currency image and a negative
 * cost, e.g. price 150 shows "-150".
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopArticleBuyAnimation : MonoBehaviour {
    public Image Visual;
    public GameObject KamaImage;
    public GameObject GemImage;
    public Text CostText;

    public void Initialise(ItemInfo item) {
        Visual.sprite = item.Icon;
        KamaImage.SetActive(item.IsSoftPrice());
        GemImage.SetActive(!item.IsSoftPrice());
        CostText.text = "-" + item.Price;
    }
}
