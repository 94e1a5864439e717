using System;

/// <summary>
/// Saves the account and the pet, both locally and to the game service, while SaveEnabled is set.
/// Each save stamps its save date first, which decides the merge at the next online load.
/// </summary>
public class SaveManager
{
    public static readonly SaveManager Instance = new SaveManager();

    public bool SaveEnabled = true;

    public void SaveAccount()
    {
        if (!SaveEnabled) return;
        User.Instance.SaveDate = DateTime.Now;
        LocalSaveManager.SaveAccount(User.Instance.ToLocal());
        DofusPetsApi.Instance.AccountSave(User.Instance.ToNetwork()).Call();
    }

    public void SavePet()
    {
        var petData = GameHandler.Instance.PetDataController.PetData;
        if (!SaveEnabled || petData == null) return;
        petData.SaveDate = DateTime.Now;
        LocalSaveManager.SavePet(petData.ToLocal());
        DofusPetsApi.Instance.MenkoiSave(petData.ToNetwork()).Call();
    }
}
