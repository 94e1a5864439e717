/*
 * Sells extra garden slots for gems at a linear price: slot n costs 25 × n gems. The button
 * listener is added on enable and removed on disable, so it is held only while the component is
 * active.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class GardenBuy : MonoBehaviour
{
    public const int SlotPrice = 25;

    public Button BtnBuy;
    public Text TxtPrice;

    public Action OnSlotBougth;

    private void OnEnable()
    {
        var nextSlot = User.Instance.GardenSlots + 1;
        // The label is computed on enable, and again after a purchase for the slot after it.
        TxtPrice.text = (SlotPrice * nextSlot).ToString();

        BtnBuy.onClick.AddListener(OnBuy);
    }

    private void OnDisable()
    {
        BtnBuy.onClick.RemoveListener(OnBuy);
    }

    /// <summary>
    /// For example, with 3 slots the next one costs 100 gems. After buying, GardenSlots is 4 and
    /// the label shows 125. Without enough gems, the gem shop opens and nothing changes.
    /// OnSlotBougth runs only after the save.
    /// </summary>
    private void OnBuy()
    {
        var nextSlot = User.Instance.GardenSlots + 1;
        if (User.Instance.Gems < (SlotPrice * nextSlot))
        {
            DisplayGemShop();
            return;
        }

        User.Instance.Gems -= SlotPrice * nextSlot;
        User.Instance.GardenSlots = nextSlot;
        TxtPrice.text = (SlotPrice * (nextSlot + 1)).ToString();
        SaveManager.Instance.SaveAccount();

        if (OnSlotBougth != null)
        {
            OnSlotBougth();
        }
    }

    private void DisplayGemShop()
    {
        var shopDialog = Instantiate(GameHandler.Instance.ShopPrefab);

        // The shop canvas is sorted one order above the nearest parent canvas so it draws on top.
        var sortingOrder = GetComponentInParent<Canvas>().sortingOrder;
        shopDialog.GetComponent<Canvas>().sortingOrder = sortingOrder+1;

        shopDialog.MenuController.OpenMoney();
        shopDialog.MenuController.MenuMoney.OpenGems();
    }
}
