/*
 * Evolution choice button in the incubator editor. A click highlights it, clears the previous
 * choice through a static selection shared by all instances, and reports its EvolutionType to
 * IncubatorController; SetPetType redraws its icon as the chosen breed with this evolution.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncubatorEvolutionButton : MonoBehaviour {
    public Image PetImage, SelectedImage;
    public EvolutionType EvolutionType;
    static IncubatorEvolutionButton _selectedPetButton;

    private void Awake() {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick() {
        // Clicking the button that is already selected does nothing.
        if(_selectedPetButton == this) {
            return;
        }

        if(_selectedPetButton != null) {
            _selectedPetButton.SetSelected(false);
        }

        _selectedPetButton = this;
        SetSelected(true);

        IncubatorController.Instance.SelectEvolutionType(EvolutionType);
    }

    public void SetPetType(NetworkMenkoiType networkMenkoiType) {
        PetImage.sprite = UiFriendUtils.PetIconFace((int)networkMenkoiType, (int)EvolutionType);
    }

    public void SetSelected(bool select) {
        SelectedImage.gameObject.SetActive(select);
    }
}
