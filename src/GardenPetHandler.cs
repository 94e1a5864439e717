/*
 * Shows one selected garden pet: its name, its animated figure and, in Actions mode, the circular
 * menu. InitWith builds PetData from the garden pet and routes the menu's callbacks back here. It
 * then picks a panel from the pet's mission. With no mission it shows the actions, or the buy
 * panel when every slot is in use; a running mission shows the timers, and an ended one shows the
 * gift.
 */
using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;

public class GardenPetHandler : MonoBehaviour
{
    public Text      PetName;
    public PetAnimation Pet;
    public GardenMru Mru;

    public void InitWith(GardenPet pet)
    {
        GardenDialog d = GetComponentInParent<GardenDialog>();

        PetName.text = pet.Creation.Name;

        PetData petData = new PetData();
        petData.FromGarden(pet);

        var c = new PetDataController
        {
            PetData = petData
        };

        Pet.Enabled = true;
        Pet.Init(c);

        // Buying a slot, collecting a gift or deleting a mission all return to the actions panel,
        // which checks the slots again.
        Mru.OnSlotBought = DisplayMruActions;
        Mru.OnGiftRetrieved = DisplayMruActions;
        Mru.OnMissionCreated = DisplayMruMission;
        Mru.OnMissionDeleted = DisplayMruActions;

        if (d.Mode != GardenDialogMode.Actions)
        {
            GardenMode();
        }
        else
        {
            MruMode(pet);
        }
    }

    private void GardenMode()
    {
        Pet.gameObject.SetActive(true);
        Mru.gameObject.SetActive(false);
    }

    private void MruMode(GardenPet pet)
    {
        Mru.InitWith(pet);
        Mru.gameObject.SetActive(true);

        GardenMission mission = GardenMissionManager.Instance.Missions().Find(m => m.Pet == pet.Uid);
        if (mission == null)
        {
            DisplayMruActions();
        }
        else if (!mission.Ended())
        {
            DisplayMruMission();
        }
        else
        {
            DisplayMruGift();
        }
    }

    private void DisplayMruActions()
    {
        List<GardenMission> missions = GardenMissionManager.Instance.Missions();

        // Counts the missions of all pets, not only this one: with 3 slots and 3 missions, the buy
        // panel replaces the actions.
        if (missions.Count >= User.Instance.GardenSlots)
        {
            DisplayMruBuy();
            return;
        }

        Pet.gameObject.SetActive(true);
        Mru.SwitchToActions();
    }

    private void DisplayMruBuy()
    {
        Pet.gameObject.SetActive(false);
        Mru.SwitchToBuy();
    }

    private void DisplayMruMission()
    {
        Pet.gameObject.SetActive(false);
        Mru.SwitchToMission();
    }

    private void DisplayMruGift()
    {
        Pet.gameObject.SetActive(false);
        Mru.SwitchToGift();
    }

    public void Hide()
    {
        PetName.text = string.Empty;
        Pet.gameObject.SetActive(false);
        Mru.gameObject.SetActive(false);
    }
}
