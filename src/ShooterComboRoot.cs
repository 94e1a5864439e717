/*
 * Draws the combo counter and hides it at combo 1 or below. It punches the label scale when the
 * combo grows and fires the kill-chain animation each time a multiple of ten is crossed. The fill
 * shows the handler's combo timer ratio.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShooterComboRoot : MonoBehaviour
{
    public Text ComboLabel;
    public Image ComboFillRatio;
    public GameObject KillChain;

    private int m_previousCombo;
    public void Awake()
    {
        KillChain.transform.localScale = Vector3.zero;
    }

    public void Advance(int combo)
    {
        if (combo <= 1)
        {
            ComboLabel.gameObject.SetActive(false);
            // Storing the low value means the next combo of 2 counts as a rise and gets the scale
            // punch.
            m_previousCombo = combo;
            ComboFillRatio.fillAmount = 0;
            return;
        }

        if (combo > m_previousCombo)
        {
            ComboLabel.transform.localScale = 1.5f * Vector3.one;

            DOTween.Sequence().Insert(0, ComboLabel.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InOutBounce, 1f, 0.6f)).SetAutoKill(true).Play();

            // Integer division compares tens. Going from 9 to 11 gives 1 > 0 and triggers; going
            // from 11 to 12 gives 1 > 1 and does not.
            if (combo / 10 > m_previousCombo / 10)
            {
                KillChain.GetComponent<Animator>().SetTrigger("Combo");
                DOTween.Sequence().Insert(0, ComboLabel.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.InOutBounce, 1f, 0.6f)).SetAutoKill(true).Play();
            }
        }

        ComboLabel.gameObject.SetActive(true);
        ComboLabel.text = "x " + combo;

        float waitRatio = 1f - Mathf.Min(5, combo) / 5f;
        ComboFillRatio.fillAmount = ShooterGameHandler.Instance.GetComboTimerRatio();

        m_previousCombo = combo;
    }
}
