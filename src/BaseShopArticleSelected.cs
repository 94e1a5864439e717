/*
 * Detail panel for the chosen shop item, which buys it with in-game money when BuyButton is
 * pressed. ClickBuy checks the user's balance first. OnExecuteBuy then takes the price, adds the
 * item to the inventory, sends an analytics event and saves. Last, it refreshes the in-game menu.
 * Items priced in soft or hard currency also play a timed buy animation. Subclasses only have to
 * supply Init.
 */
using System;
using System.Collections;
using Pelnerix;
using Pelnerix.OMG.Audio;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseShopArticleSelected : MonoBehaviour
{

	[HideInInspector] public ItemInfo Item;

	public ShopArticleBuyAnimation BuyAnimPrefab;

	public Button BuyButton;

	private void Awake()
	{
		BuyButton.onClick.AddListener(ClickBuy);
	}

	private void ClickBuy()
	{
		// If the balance is too low, only a warning box is shown, so no currency is touched.
		if (!Item.UserHasEnoughMoney)
		{
			MoneyWarning();
			return;
		}
		// Real-currency items skip the animation; both paths go through the same virtual
		// OnExecuteBuy.
		if (Item.IsRealCurrencyPrice())
		{
			OnExecuteBuy();
		}
		else
		{
			OnExecuteBuy();
			StartCoroutine(PlayBuyAnim());
		}
	}

	/// <summary>
	/// Soft prices come out of Gold, anything else out of Gems, and one unit is added. The account
	/// and pet are both saved before the menu is sorted so that JumpTo can find the new item.
	/// </summary>
	protected virtual void OnExecuteBuy()
	{
		if (Item.IsSoftPrice())
		{
			User.Instance.Gold -= Item.Price;
		}
		else
		{
			User.Instance.Gems -= Item.Price;
		}
		Inventory.Instance.AddItem(Item.ItemId, 1);
		SendDataEvent();
		SaveManager.Instance.SaveAccount();
		SaveManager.Instance.SavePet();
		Pet.Instance.InGameUiController.Menu.MenuList.Sort();
		// A failure to jump in the menu is only written to the console, so the purchase and saves
		// already done stand.
		try
		{
			Pet.Instance.InGameUiController.Menu.JumpTo(Item);
		}
		catch (Exception exception)
		{
			Console.WriteLine(exception);
		}
	}

	private void SendDataEvent()
	{
		// Exact type comparison: a subclass of either pack type falls through to the generic
		// BuyItem event.
		if (typeof(KamasPackItemInfo) == Item.GetType())
		{
			SendDataEventKamas(Item as KamasPackItemInfo);
		}
		else if (typeof(GemsPackItemInfo) == Item.GetType())
		{
			SendDataEventGems(Item as GemsPackItemInfo);
		}
		else
		{
			SendDataEventItem(Item);
		}
	}

	private static void SendDataEventKamas(KamasPackItemInfo item)
	{
		DataAnalyzeManager.Instance.Send(new BuyKamas {KamaQty = item.KamasQuantity, HardPrice = item.HardPrice});
	}

	private static void SendDataEventGems(GemsPackItemInfo item)
	{
		DataAnalyzeManager.Instance.Send(new BuyGems {GemsQty = item.GemsQuantity});
	}

	private static void SendDataEventItem(ItemInfo item)
	{
		DataAnalyzeManager.Instance.Send(new BuyItem {ItemId = item.ItemId, SoftPrice = item.SoftPrice, HardPrice = item.HardPrice});
	}

	/// <summary>
	/// The animation is a child of this panel at its position, and is destroyed after a fixed 2
	/// seconds whether or not it has finished.
	/// </summary>
	protected IEnumerator PlayBuyAnim()
	{
		AudioManager.Play("event:/GUI/GUI_Buy");
		ShopArticleBuyAnimation anim = Instantiate(BuyAnimPrefab, transform, false);
		anim.transform.localScale = Vector3.one;
		anim.transform.position = transform.position;
		anim.Initialise(Item);
		yield return new WaitForSeconds(2.0f);
		Destroy(anim.gameObject);
	}

	public abstract void Init(ItemInfo info);

	private static void MoneyWarning()
	{
		UiMessageBoxController complete = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
		complete.Message.text = TranslationBase.Instance.GetTranslationFor("NotEnoughMoneyWarning");
		complete.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"), null);
		complete.ScrollIn();
	}
}
