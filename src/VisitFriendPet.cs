/*
 * Shows the current player's own card: nickname and avatar, the pet's name, likes, face and icon,
 * and a rank that a sorting panel sets later. Awake starts from a placeholder rank and asks the
 * cache for the avatar and pet, filling the fields as the callbacks arrive. Back input loads the
 * main scene.
 */
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(SelectionButton))]
public class VisitFriendPet : MonoBehaviour
{
    // PARAMS

    public Image Avatar;
    public Text NickName;
    public Text PetName;
    public Image PetIcon;
    public Image PetFace;
    public Text RankTxt;
    public Text LikesTxt;

    private void Awake()
    {
        RankTxt.text = "#??";
        GlobalInputManager.Instance.OnBack(() => SceneHandler.Load("Scenes/main"));
        NickName.text = User.Instance.Name;
        NetCache.Instance.Credential(User.Instance.Uid, cred =>
        {
            // If no Pelnerix id exists, the avatar is requested for 0.
            NetCache.Instance.DofusPetsAvatar(cred.Pelnerix.GetValueOrDefault(), avatar => { Avatar.sprite = avatar; });
        });
        NetCache.Instance.MenkoiByAccount(User.Instance.Uid, InitPet, false);
    }

    private void InitPet(Menkoi menkoi)
    {
        PetName.text = menkoi.Creation.Name;
        LikesTxt.text = menkoi.Likes.ToString();
        // A missing breed or evolution type falls back to 0 when the sprites are picked.
        int breed = menkoi.Creation.Breed.GetValueOrDefault();
        int evol = menkoi.Evolution.Type.GetValueOrDefault();
        PetFace.sprite = UiFriendUtils.BreedFace(breed);
        PetIcon.sprite = UiFriendUtils.PetIconFace(breed, evol);
    }

    public void SetRank(int rank)
    {
        RankTxt.text = "#" + rank;
    }
}
