/*
 * Base for one entry in a shop list: subclasses fill it from an ItemInfo and show or hide its
 * selected state, and a pointer click calls OnClick if it is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class BaseShopArticle : MonoBehaviour, IPointerClickHandler
{

	public Sprite IconKama;
	public Sprite IconGem;

	[HideInInspector] public ItemInfo Item;
	[HideInInspector] public Action OnClick;

	public abstract void Init(ItemInfo info);

	public abstract void Select(bool selected);

	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnClick != null)
		{
			OnClick();
		}
	}
}
