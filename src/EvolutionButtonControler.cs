using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The row of evolution type toggles of the evolution screen: their faces and which one is on.
/// </summary>
public class EvolutionButtonControler : MonoBehaviour
{
    public List<EvolutionToggleButton> Toggles;

    public void SetSprites(int breed)
    {
        foreach (EvolutionToggleButton toggle in Toggles)
        {
            toggle.ChangeSprite(UiFriendUtils.PetIconFace(breed, (int) toggle.Type));
        }
    }

    public void SetTypeDescription(EvolutionType type)
    {
        foreach (EvolutionToggleButton toggle in Toggles)
        {
            toggle.SetOn(type == toggle.Type);
        }
    }
}
