/*
 * Shows a tooltip on long press: pointer-down starts a coroutine that, after half a second,
 * disables the Button, spawns the tooltip prefab and fills it from I18n.Tooltips using this
 * object's name. Pointer-up stops any pending show, destroys any tooltip, then re-enables the
 * button one frame later.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonTooltip : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private const float TooltipPressDelay = 0.5f;

    private IEnumerator _tooltipCoroutine;
    private UiItemTooltip _tooltip;

    public void OnPointerDown(PointerEventData eventData)
    {
        StartCoroutine(_tooltipCoroutine = TooltipShow());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StartCoroutine(DestroyTooltip());
    }

    private IEnumerator DestroyTooltip()
    {
        if (_tooltipCoroutine != null)
        {
            StopCoroutine(_tooltipCoroutine);
            _tooltipCoroutine = null;
        }

        if (_tooltip != null)
        {
            Destroy(_tooltip.gameObject);
            _tooltip = null;
        }

        // Unity sends the click right after pointer-up, so waiting a frame keeps a long press that
        // showed the tooltip from also counting as a click.
        yield return null;

        var button = GetComponent<Button>();

        if (button != null)
        {
            button.enabled = true;
        }
    }

    private IEnumerator TooltipShow()
    {
        yield return new WaitForSeconds(TooltipPressDelay);

        var button = GetComponent<Button>();
        if (button != null)
        {
            button.enabled = false;
        }

        _tooltip = Instantiate(GameHandler.Instance.TooltipPrefab);
        I18n.TootipText t = I18n.Tooltips[name];
        _tooltip.ItemName.text = t.Title;

        _tooltip.ItemDesc.gameObject.SetActive(true);
        _tooltip.ItemDesc.text = t.Desc;
    }
}
