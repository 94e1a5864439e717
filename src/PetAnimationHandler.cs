/*
 * Keeps a pet's animation in step with its data. On Awake it registers as a pet-data listener with
 * GameHandler, but only when NeedPetData is set. It unregisters when destroyed, when
 * DontNeedPetData is called, or after PlugToData binds it straight to a controller. Equip and
 * UnEquip change the skin in PetDataController first and then on the displayed pet.
 */
using System.Linq;
using UnityEngine;

public class PetAnimationHandler : PetAnimation, PetDataListener
{
    public bool NeedPetData = true;

    private void Awake()
    {
        if (NeedPetData && GameHandler.Instance != null)
        {
            GameHandler.Instance.AddPetDataListener(this);
        }
    }

    public void DontNeedPetData()
    {
        GameHandler.Instance.RemovePetDataListener(this);
    }

    private new void OnDestroy()
    {
        base.OnDestroy();
        if (GameHandler.Instance != null)
        {
            GameHandler.Instance.RemovePetDataListener(this);
        }
    }

    public void PlugToData(PetDataController dataController)
    {
        Init(dataController);
        if (GameHandler.Instance != null)
        {
            GameHandler.Instance.RemovePetDataListener(this);
        }
    }

    public void Equip(SkinItemInfo skinItemInfo)
    {
        // Clears that skin type's slot before adding, so the new item takes the place of the old
        // one.
        PetDataController.RemoveSkin(skinItemInfo.SkinType);
        PetDataController.AddSkin(skinItemInfo.SkinType, skinItemInfo.ItemId);

        // Runs after the controller is updated, so the item just equipped counts; the achievement
        // fires only when every SkinType value reports equipped.
        bool allSkinnable = System.Enum.GetValues(typeof(SkinType)).Cast<SkinType>().All(IsSkinEquiped);
        if (allSkinnable)
        {
            AchievementManager.Instance.SetAchievementValue(AchievementEvent.DressPet, 1);
        }

        SetSkin(skinItemInfo);
    }

    public SerializableSkin UnEquip(SkinType skinType)
    {
        // Returns the record the controller removed, so the caller gets back the item that was
        // taken off.
        SerializableSkin skin = PetDataController.RemoveSkin(skinType);
        RemoveSkin(skinType);
        return skin;
    }
}
