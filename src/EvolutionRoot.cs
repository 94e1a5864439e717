/*
 * Drives the evolution screen. On Awake it fades in every child canvas group, makes back return to
 * the main scene, sets the breed icons and the personal view, and refreshes the remaining
 * evolution time every 60 seconds. Toggle clicks arrive through ClicOnEvolutionToogle, which
 * switches both InfoPanel and ButtonControler to the chosen type or back to the personal view. Pet
 * gestures are switched off while this component is enabled.
 */
using Pelnerix.OMG.Audio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EvolutionRoot : MonoBehaviour
{
    [Header("information")] public EvolutionInformationPanel InfoPanel;

    [Header("Button")] public EvolutionButtonControler ButtonControler;

    [Header("Text")] public Text EvolutionTitleText;
    public Text EvolutionText;

    /// <summary>
    /// True while an extra back handler that returns to the personal view is registered, so it is
    /// added only once and is cancelled when the toggle is turned off.
    /// </summary>
    private bool _needCancelBack;

    public void Awake()
    {
        foreach (CanvasGroup canvasGroup in GetComponentsInChildren<CanvasGroup>())
        {
            canvasGroup.alpha = 0;
            DOTween.Sequence().Append(canvasGroup.DOFade(1, 0.5f)).Play();
        }

        GlobalInputManager.Instance.OnBack(QuitEvolution);

        int breed = GameHandler.Instance.PetDataController.MenkoiTypeId;

        InfoPanel.SetSprites(breed);
        ButtonControler.SetSprites(breed);

        InfoPanel.SetPersonnalPanel();
        ButtonControler.SetTypeDescription(EvolutionType.None);
        InvokeRepeating("SetEvolutionTime", 0, 60);
    }

    private void OnEnable()
    {
        PetGestures.Instance.Activate(false);
    }

    private void OnDisable()
    {
        PetGestures.Instance.Activate(true);
    }

    public void QuitEvolution()
    {
        SceneHandler.Load(SceneHandler.Main);
    }

    private void SetEvolutionTime()
    {
        PetDataController data = GameHandler.Instance.PetDataController;
        int maxTime = data.CurrentLocalEvolution.GetAge().Duration;
        // Remaining progress as a percentage of the maximum. For example, a gap of 25 with a
        // Duration of 86400 gives 21600, and a growth factor of 0.5 then removes 10800, leaving
        // 10800, which is shown as 0 days, 3 hours and 0 minutes.
        float percent = PetSettingsHandler.Instance.PetSettings.DEFAULT_MAX_VALUE - data.Evolution;
        float timeNeeded = (percent / 100) * maxTime;
        
        timeNeeded -= (int)(timeNeeded * data.GetGrowthFactor());

        if (data.CurrentLocalEvolution.AgeType == AgeType.GARDEN)
        {
            EvolutionTitleText.text = TranslationBase.Instance.GetTranslationFor("IDENTITY_finalised");
        }

        // The three values are the whole days, the leftover hours and the leftover minutes of
        // timeNeeded, read as seconds.
        EvolutionText.text = TranslationBase.Instance.GetTranslationFor("FormatedDayHourSecond",
            new object[] {
                    ((int) timeNeeded / 24 / 3600).ToString(),
                    ((int) (timeNeeded % 86400) / 3600).ToString(),
                    ((int) (timeNeeded) / 60 % 60).ToString()
            });
    }

    public void ClicOnEvolutionToogle(bool isOn, EvolutionType type )
    {
        if (isOn)
        {
            AudioManager.Play("event:/GAME/Snake/GAM_Snake_ItemCatch");
            if (!_needCancelBack)
            {
                _needCancelBack = true;
                GlobalInputManager.Instance.OnBack(() =>
                {
                    SetPersonnalInformation();
                });
            }
            InfoPanel.SetTypeDescription(type);
            ButtonControler.SetTypeDescription(type);
        }
        else
        {
            if (_needCancelBack)
            {
                GlobalInputManager.Instance.OnBackCancel();
            }
            SetPersonnalInformation();
        }

    }

    private void SetPersonnalInformation()
    {
        _needCancelBack = false;
        InfoPanel.SetPersonnalPanel();
        ButtonControler.SetTypeDescription(EvolutionType.None);
    }
}
