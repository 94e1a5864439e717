/*
 * Builds a contest entry from the current pet's saved data and equipped skins and shows it in the
 * pet view. The player picks a pose through rotating smiley buttons and then takes a picture.
 * Start must run first, because the smiley handlers and the picture coroutine all use the entry it
 * builds. Picking a smiley writes its index into the entry and updates the shown pose. Taking a
 * picture fades the menus out, plays a camera sound and flashes the screen, then hands the entry
 * to the contest home page as a temporary candidate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelnerix.OMG.Audio;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BeautyContestCameraDialogController : MonoBehaviour
{
    public CanvasGroup MenuCanvasGroup;
    public CanvasGroup SmileyCanvasGroup;
    public GameObject SmileysParent;
    public GameObject SmileysCircle;

    public BeautyContestPetView PetView;

    public Button TakePictureButton;

    private int _currentPosingIndex;
    private bool _visibility = true;
    /// <summary>
    /// Starting frame for the entry's pose before any smiley has been picked.
    /// </summary>
    private const int DefaultPosingFrame = 15;

    /// <summary>
    /// Set while the picture coroutine runs, so TakePicture ignores further presses until the flash
    /// has finished.
    /// </summary>
    bool _screenShotRunning;
    SmileyButton _currentSmileyButton;
    BeautyContestPet _beautyContestPet;

    void Start()
    {
        // loading current pet
        var petData = GameHandler.Instance.PetDataController.PetData;
        var petControler = GameHandler.Instance.PetDataController;

        // In Customization, each skin slot holds the equipped item id, or -1 when no skin of that
        // type is equipped.
        _beautyContestPet = new BeautyContestPet
        {
            Creation = new Creation
            {
                Breed = petData.MenkoiTypeId,
                Name = petData.Name,
            },
            Evolution = new Evolution
            {
                Age = petData.Age,
                Type = petData.EvolutionTypeId,
            },
            Decoration = new Com.Pelnerix.Dofuspets.Swagger.Model.Decoration
            {
                BottomLeft = petData.BottomLeftDecoration,
                BottomRight = petData.BottomRightDecoration,
                TopLeft = petData.TopLeftDecoration,
                TopRight = petData.TopRightDecoration,
            },
            Customization = new Customization
            {
                Background = petData.Background,
                Accessory = petControler.HasEquipedSkinOfType(SkinType.ACCESSORY) ? petControler.GetEquipedSkinOfType(SkinType.ACCESSORY).ItemId : -1,
                Hat = petControler.HasEquipedSkinOfType(SkinType.HEAD) ? petControler.GetEquipedSkinOfType(SkinType.HEAD).ItemId : - 1,
                Mask = petControler.HasEquipedSkinOfType(SkinType.FACE) ? petControler.GetEquipedSkinOfType(SkinType.FACE).ItemId : - 1,
                PooItemId = petControler.PetData.PooItemId,
            },
            AnimationIndex = 0,
            AnimationFrame = DefaultPosingFrame,
        };

        // Each saved poo position is turned into a new Poo holding only X and Y.
        _beautyContestPet.Poos = new List<Poo>();
        petData.PooPositions.ForEach(p =>
        {
            var poo = new Poo
            {
                X = p.X,
                Y = p.Y,
            };
            _beautyContestPet.Poos.Add(poo);
        });
        PetView.InitPet(_beautyContestPet);

        // Rotate smiley circle
        SmileysCircle.transform.DORotate(Vector3.forward * 360, 60, RotateMode.FastBeyond360).SetLoops(-1);

        // Attach smiley clicked callback
        var smileyButtons = SmileysParent.GetComponentsInChildren<SmileyButton>();
        smileyButtons.ForEach(b =>
        {
            // Listeners already on the button are removed first, so each smiley triggers only this
            // controller's handler.
            b.Button.onClick.RemoveAllListeners();
            b.Button.onClick.AddListener(SmileyClicked(b));
        });

        TakePictureButton.onClick.AddListener(TakePicture);
    }

    public void SwitchSmileyVisibility()
    {
        // The flag is also read after a picture, so the smileys come back at the visibility the
        // player chose.
        _visibility = ! _visibility;
        SmileyCanvasGroup.DOFade(_visibility ? 1 : 0, 0.25f);
        SmileyCanvasGroup.interactable = _visibility;
    }

    public void TakePicture()
    {
        if (_screenShotRunning) return;
        StartCoroutine(InternalTakeScreenShot());
    }

    public void ChangeSkin()
    {
        GlobalInputManager g = GlobalInputManager.Instance;
        if (g == null) return;

        g.OnBack(() => SwitchSkin(false));
    }

    private void SwitchSkin(bool activate)
    {
    }

    /// <summary>
    /// Captures the button in a closure so the listener knows which smiley was clicked.
    /// </summary>
    private UnityEngine.Events.UnityAction SmileyClicked(SmileyButton b)
    {
        return new UnityEngine.Events.UnityAction(() => SmileyButtonClickedInternal(b));
    }

    private void SmileyButtonClickedInternal(SmileyButton b)
    {
        // Only one smiley stays selected: the previous one is deselected before the new one is
        // marked.
        if (_currentSmileyButton != null)
        {
            _currentSmileyButton.SelectionButton.SetSelected(false);
        }
        _currentSmileyButton = b;
        _currentSmileyButton.SelectionButton.SetSelected(true);
        _currentPosingIndex = _currentSmileyButton.Index;

        _beautyContestPet.AnimationIndex = _currentPosingIndex;

        UpdatePosing();
    }

    private void UpdatePosing()
    {
        // The same pose index selects both the frame from the camera's sequence table and the
        // animation passed to the view.
        PetView.SetPosing(MenuCamera.AvailableSequencesFrame[_currentPosingIndex], _currentPosingIndex);
    }

    IEnumerator InternalTakeScreenShot()
    {
        _screenShotRunning = true;
        MenuCanvasGroup.DOFade(0, 0.25f);
        SmileyCanvasGroup.DOFade(0, 0.25f);
        // Waits a little longer than the 0.25 s fades, so the menus are hidden before the flash.
        yield return new WaitForSeconds(0.3f);
        AudioManager.Play("event:/GUI/GUI_Camera");
        ScreenFader.Instance.FadeIn(0.05f, () =>
        {
            ScreenFader.Instance.FadeOut(0.05f,
                () =>
                {
                    // Runs only after the flash has faded back, so the candidate is set, the menus
                    // return and the running flag clears once the screen is visible again.
                    BeautyContestDialogController.Instance.HomePageRoot.SetTempCandidatePet(_beautyContestPet);

                    MenuCanvasGroup.DOFade(1, 0.25f);
                    SmileyCanvasGroup.DOFade(_visibility ? 1 : 0, 0.25f);
                    _screenShotRunning = false;
                });
        });
    }
}
