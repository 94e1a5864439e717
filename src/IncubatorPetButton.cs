/*
 * Breed choice button in the incubator editor. One static selection is shared by all instances,
 * the selected button is tinted white while the others keep their original color, and each click
 * sends its breed to IncubatorController. The Tofu button selects itself in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncubatorPetButton : MonoBehaviour {
    public Image SelectedImage;
    public NetworkMenkoiType PetType;

    static IncubatorPetButton _selectedPetButton;

    Color _defaultCOlor;
    void Awake() {
        _defaultCOlor = SelectedImage.color;
        GetComponent<Button>().onClick.AddListener(OnClic);
        if(PetType == NetworkMenkoiType.Tofu) {
            OnClic();
        }
    }

    private void OnClic() {
        if (_selectedPetButton == this) {
            return;
        }

        if(_selectedPetButton != null) {
            _selectedPetButton.SetSelected(false);
        }

        _selectedPetButton = this;
        SetSelected(true);

        IncubatorController.Instance.SelectPetType(PetType);
    }

    public void SetSelected(bool select) {
        // The original color is stored in Awake so it can be restored on deselection.
        SelectedImage.color = select ? Color.white : _defaultCOlor;
    }
}
