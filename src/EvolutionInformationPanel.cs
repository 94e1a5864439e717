/*
 * Shows the evolution details for a pet. SetSprites puts breed-specific face icons on the type
 * toggles. SetTypeDescription and SetPersonnalPanel each slide PanelRoot away, switch which of the
 * two information blocks is active once that tween ends, then slide it back. The next-evolution
 * block previews the sprite the pet would have with the chosen type, loaded from Resources by a
 * path built from the pet's animation name and the names from GetAgeName and GetEvoName. Toggle
 * states are set here without calling back into EvolutionRoot.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class EvolutionInformationPanel : MonoBehaviour
{
    [Header("General")]
    public GameObject PanelRoot;
    public GameObject PersonalInformations;
    public GameObject NextEvolutionInformation;

    [Header("Personal")]
    public Text TypeLabel;

    [Header("NextEvolution")]
    public PetAnimationHandler AnimationHandler; 
    public Image NextPetImage;
    public Image TypeIcon;
    public Text TypeTitle;
    public Text TypeDescriptionLabel;
    /// <summary>
    /// Indexed by the evolution type's integer value minus one, so an enum value of 1 reads element
    /// 0; TypeTitles uses the same layout.
    /// </summary>
    public List<string> TypeDescriptions;
    public List<string> TypeTitles;
    public List<EvolutionToggleButton> Toggles;

    public void SetSprites(int breed)
    {
        foreach(EvolutionToggleButton toggle in Toggles)
        {
            // Each toggle gets the icon for this breed combined with its own evolution type.
            toggle.ChangeSprite(UiFriendUtils.PetIconFace(breed, (int)toggle.Type));
        }
    }

    public void SetTypeDescription(EvolutionType type)
    {
        foreach(EvolutionToggleButton toggle in Toggles)
        {
            toggle.SetOn(type == toggle.Type);
        }

        // The panel moves to local Y 516 over 0.2 s, and the content switch runs only when that
        // tween finishes. The separate sequence below waits 0.3 s, so the move back to 200 starts
        // after the switch.
        DOTween.Sequence().Append(PanelRoot.transform.DOLocalMoveY(516f, 0.2f)).OnComplete(
            () =>
            {
                PetType currentPetType = AnimationHandler.PetDataController.PetType;
                LocalEvolution nextEvolutionLocal = EvolutionManager.Instance.GetNextEvolutionFor(AnimationHandler.PetDataController, type);
                // With no next evolution, a copy of the current evolution with the chosen type
                // stands in, so a preview image is still shown.
                if (nextEvolutionLocal == null)
                {
                    nextEvolutionLocal = AnimationHandler.PetDataController.CurrentLocalEvolution.Clone();
                    nextEvolutionLocal.EvolutionType = type;
                }
                NextPetImage.sprite = GetSpriteForEvolution(currentPetType, nextEvolutionLocal);
                TypeDescriptionLabel.text = TypeDescriptions[(int)type - 1];
                TypeTitle.text = TypeTitles[(int)type - 1];
                TypeIcon.sprite = UiFriendUtils.PetIconFace(GameHandler.Instance.PetDataController.MenkoiTypeId, (int)type);
                PersonalInformations.SetActive(false);
                NextEvolutionInformation.SetActive(true);
            });

        DOTween.Sequence().Append(PanelRoot.transform.DOLocalMoveY(200f, 0.2f).SetDelay(0.3f));
    }

    private Sprite GetSpriteForEvolution(PetType currentType, LocalEvolution evolution)
    {
        string age = GetAgeName(evolution.AgeType);
        string evoType = GetEvoName(evolution.EvolutionType);
        return EvolutionSprite(currentType.AnimName, evolution.AgeType, age, evoType);
    }

    /// <summary>
    /// Infants share one sprite per animation name, and other ages use a folder per age. For
    /// example, animName A with age adulte and type ventru loads
    /// textures/Pets/A/adulte/A_ventru_adulte.
    /// </summary>
    private static Sprite EvolutionSprite(string animName, AgeType ageType, string age, string evoType)
    {
        string pathBebe = string.Format("textures/Pets/{0}/{0}_bebe", animName);
        string pathPet = string.Format("textures/Pets/{0}/{1}/{0}_{2}_{1}", animName, age, evoType);

        if (ageType == AgeType.INFANT)
        {
            return Resources.Load<Sprite>(pathBebe);
        }

        return Resources.Load<Sprite>(pathPet);
    }

    public static string GetAgeName(AgeType age)
    {
        switch (age)
        {
            case AgeType.CHILD:
                return "enfant";
            case AgeType.ADULT:
                return "adulte";
            case AgeType.MATURE:
                return "mature";
        }

        // Any age not listed above, including INFANT, maps to this baby name.
        return "bebe";
    }

    public static string GetEvoName(EvolutionType evoType)
    {
        switch (evoType)
        {
            case EvolutionType.Dirty:
                return "poisseux";
            case EvolutionType.Evil:
                return "brakmarien";
            case EvolutionType.Fat:
                return "ventru";
            case EvolutionType.Gorgeous:
                return "charmant";
            case EvolutionType.Reflection:
                return "bontarien";
        }

        // Any type not listed above, such as None, falls back to this default name.
        return "mesure";
    }

    public void SetPersonnalPanel()
    {
        foreach (EvolutionToggleButton toggle in Toggles)
        {
            toggle.SetOn(false);
        }

        // Runs the same slide-out, switch and slide-back steps as SetTypeDescription, but moves to
        // Y 596 and shows the personal block.
        DOTween.Sequence().Append(PanelRoot.transform.DOLocalMoveY(596f, 0.2f)).OnComplete(
            () =>
            {
                PersonalInformations.SetActive(true);
                NextEvolutionInformation.SetActive(false);
                Debug.Log("PersoActive");

            });

        DOTween.Sequence().Append(PanelRoot.transform.DOLocalMoveY(200f, 0.2f).SetDelay(0.3f));
    }

}
