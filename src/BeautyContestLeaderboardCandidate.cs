using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row: rank, the owner's name and the candidate's Elo. The page previews the
/// selected row's pet.
/// </summary>
[RequireComponent(typeof(Button))]
public class BeautyContestLeaderboardCandidate : MonoBehaviour
{
    public Text RankText;
    public Text NameText;
    public Text EloText;
    public Text PetNameText;
    public GameObject SelectedRoot;

    [HideInInspector]
    public BeautyContestPet Pet;

    public void Init(BeautyContestPet pet, int elo, int rank, string playerName)
    {
        Pet = pet;
        RankText.text = "#" + rank;
        NameText.text = playerName;
        EloText.text = elo.ToString();
        PetNameText.text = pet != null && pet.Creation != null ? pet.Creation.Name : string.Empty;
    }

    public void Selected(bool selected)
    {
        SelectedRoot.SetActive(selected);
    }
}
