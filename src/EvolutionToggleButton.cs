/*
 * Makes a button act as an on/off toggle for one evolution type. It reports clicks to
 * EvolutionRoot and shows its state with a feedback object and optional bounce scaling.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EvolutionToggleButton : MonoBehaviour
{
    public EvolutionRoot EvoRoot;
    public EvolutionType Type;
    public GameObject OnFeedback;
    public Image IconImage;
    public bool AllowTween;
    private bool m_isOn;

    public void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnToggle);
    }

    public void ChangeSprite(Sprite sprite)
    {
        IconImage.sprite = sprite;
    }

    public void OnToggle()
    {
        SetOn(!m_isOn);
        EvoRoot.ClicOnEvolutionToogle(m_isOn, Type);
    }

    /// <summary>
    /// Changes only the visual state and does not notify EvolutionRoot, so the panels can reset
    /// toggles without starting click handling.
    /// </summary>
    public void SetOn(bool on)
    {
        m_isOn = on;
        if (AllowTween)
        {
            if (on)
            {
                DOTween.Sequence().Append(transform.DOScale(Vector3.one * 1.3f, 0.3f).SetEase( Ease.OutBounce, 2,0 ));
            }
            else
            {
                DOTween.Sequence().Append(transform.DOScale(Vector3.one * 1.0f, 0.3f).SetEase(Ease.OutBounce, 2,0));
            }
        }
        OnFeedback.SetActive(m_isOn);
    }
}
