using UnityEngine;

/// <summary>
/// Holds the one PetSettings asset, loaded from Resources on first use so it is there at sign-in,
/// before any scene object.
/// </summary>
public class PetSettingsHandler
{
    public static readonly PetSettingsHandler Instance = new PetSettingsHandler();

    private PetSettings _petSettings;

    public PetSettings PetSettings
    {
        get
        {
            if (_petSettings == null)
            {
                _petSettings = Resources.Load<PetSettings>("PetSettings");
                if (_petSettings == null)
                {
                    Debug.LogError("PetSettings asset missing from Resources");
                    _petSettings = ScriptableObject.CreateInstance<PetSettings>();
                }
            }
            return _petSettings;
        }
        set { _petSettings = value; }
    }
}
