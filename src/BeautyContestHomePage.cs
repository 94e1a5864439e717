using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Client;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The contest home page. A photo taken in camera mode becomes the temporary candidate: the page
/// leaves camera mode and shows it, and its submit button enters the player's pet in the current
/// season with the chosen pose (BeautyContestCreate).
/// </summary>
public class BeautyContestHomePage : MonoBehaviour
{
    public BeautyContestPetView CandidateView;
    public Button SubmitButton;
    public Text EloText;

    private BeautyContestPet _tempCandidatePet;
    private bool _submitting;

    void Awake()
    {
        SubmitButton.onClick.AddListener(Submit);
        SubmitButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the player's own entry of the current season, if there is one.
    /// </summary>
    void Start()
    {
        BeautyContestManager.Instance.CurrentSeason(season => BeautyContestManager.Instance.GetOwnCandidateInfo(candidate =>
        {
            CandidateView.InitPet(candidate.Pet);
            EloText.text = candidate.Elo.GetValueOrDefault().ToString();
        }), null);
    }

    public BeautyContestPet TempCandidatePet
    {
        get { return _tempCandidatePet; }
    }

    public void SetTempCandidatePet(BeautyContestPet pet)
    {
        _tempCandidatePet = pet;

        if (BeautyContestSceneController.Instance != null)
        {
            // Camera mode is left without the back key: its back action goes too.
            GlobalInputManager.Instance.OnBackCancel();
            BeautyContestSceneController.Instance.SwitchCameraMode(false);
        }

        CandidateView.InitPet(pet);
        SubmitButton.gameObject.SetActive(true);
    }

    public void Submit()
    {
        if (_tempCandidatePet == null || _submitting)
        {
            return;
        }

        _submitting = true;
        DofusPetsApi.Instance.BeautyContestCreate(_tempCandidatePet.AnimationIndex.GetValueOrDefault())
            .OnSuccess(candidate =>
            {
                _submitting = false;
                _tempCandidatePet = null;
                SubmitButton.gameObject.SetActive(false);
                EloText.text = candidate.Elo.GetValueOrDefault().ToString();

                UiMessageBoxController box = MessageBox2.Instance.Create();
                box.Message.text = TranslationBase.Instance.GetTranslationFor("BeautyContestCandidateCreated");
                box.SetDefaultButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"));
                box.ScrollIn();
            })
            .OnError(e =>
            {
                _submitting = false;
                Debug.LogWarning("Unable to create BeautyContestCandidate : " + e.ErrorCode + " > " + e.ErrorContent);

                UiMessageBoxController box = MessageBox2.Instance.Create();
                box.Message.text = TranslationBase.Instance.GetTranslationFor("BeautyContestCandidateCreateError") + " (" + e.ErrorCode + ")";
                box.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
                box.ScrollIn();
            })
            .Call();
    }
}
