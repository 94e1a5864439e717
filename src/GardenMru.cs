/*
 * Drives the circular menu around a selected garden pet and shows one of four panels: mission
 * buttons, running mission timers, the reward gift, or a slot purchase. Each Switch method
 * activates its panel and copies the matching callback into it, so the callbacks must be set
 * before switching. InitWith passes the pet to the mission buttons found under Actions in Awake.
 * SwitchToMission and SwitchToGift look up the pet's mission in the shared list.
 */
using System;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GardenMru : MonoBehaviour
{
    public GameObject     Circle;
    public GameObject     Actions;
    public GardenTimer    Timers;
    public GardenGift     Gift;
    public GardenBuy      Buy;

    public Action OnSlotBought;
    public Action OnMissionCreated;
    public Action OnMissionDeleted;
    public Action OnGiftRetrieved;

    private GardenMissionButton[] _buttons;
    private GardenPet _pet;

    void Awake()
    {
        // One full turn every 60 s, repeated forever; FastBeyond360 lets the tween cover the whole
        // 360°.
        Circle.transform.DORotate(Vector3.forward * 360, 60, RotateMode.FastBeyond360).SetLoops(-1);

        _buttons = Actions.GetComponentsInChildren<GardenMissionButton>();
    }

    public void InitWith(GardenPet pet)
    {
        _pet = pet;
        _buttons.ForEach(b => b.InitWith(_pet));
    }

    public void SwitchToActions()
    {
        Actions.gameObject.SetActive(true);
        Timers.gameObject.SetActive(false);
        Gift.gameObject.SetActive(false);
        Buy.gameObject.SetActive(false);

        // The callback is copied at switch time, so a later change to OnMissionCreated needs
        // another switch to take effect.
        _buttons.ForEach(b => b.OnMissionCreated = OnMissionCreated);
    }

    public void SwitchToBuy()
    {
        Actions.gameObject.SetActive(false);
        Timers.gameObject.SetActive(false);
        Gift.gameObject.SetActive(false);
        Buy.gameObject.SetActive(true);

        Buy.OnSlotBougth = OnSlotBought;
    }
    
    public void SwitchToMission()
    {
        GardenMission mission = GardenMissionManager.Instance.Missions().Find(m => m.Pet == _pet.Uid);
        // Finds the button whose Type name equals the mission's type string and reuses its bundle
        // image for the timer.
        GardenMissionButton button = _buttons.ToList().Find(b => b.Type.ToString() == mission.Type);

        Actions.gameObject.SetActive(false);
        Gift.gameObject.SetActive(false);
        Buy.gameObject.SetActive(false);
        Timers.gameObject.SetActive(true);

        Timers.BundleImg.sprite = button.Bundle.sprite;
        Timers.InitWith(mission);
        Timers.OnMissionDelete = OnMissionDeleted;
    }

    public void SwitchToGift()
    {
        GardenMission mission = GardenMissionManager.Instance.Missions().Find(m => m.Pet == _pet.Uid);

        Actions.gameObject.SetActive(false);
        Timers.gameObject.SetActive(false);
        Buy.gameObject.SetActive(false);
        Gift.gameObject.SetActive(true);

        Gift.InitWith(mission);
        Gift.OnGiftRetrieved = OnGiftRetrieved;
    }
}
