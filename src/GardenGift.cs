/*
 * Shows a clock and a gift icon for one garden mission. On tap, it tells the server the mission is
 * finished, removes it from the local mission list, and opens a gift list dialog that a
 * GardenMissionLooter fills for the mission's type. InitWith must run before a tap, since the
 * click handler reads _mission.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Api;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Client;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GardenGift : MonoBehaviour, IPointerClickHandler
{
    public Image Clock;
    public Image Gift;

    public Action OnGiftRetrieved;

    private GardenMission _mission;
    /// <summary>
    /// Set on the first tap so repeated taps send only one request. It stays set after a failed
    /// request, so further taps do nothing until InitWith clears it.
    /// </summary>
    private bool _giftRetrieved;

    private void Awake()
    {
        Clock.gameObject.SetActive(true);
        Gift.gameObject.SetActive(true);

        // Shakes the clock: it turns 5 degrees one way, then the other, each in 0.01 s, looping
        // forever (-1 loops).
        DOTween.Sequence()
            .Append(Clock.rectTransform.DORotate(Vector3.forward * 5f, 0.01f))
            .Append(Clock.rectTransform.DORotate(Vector3.back * 5f, 0.01f))
            .SetLoops(-1)
            .Play();
    }

    public void InitWith(GardenMission mission)
    {
        _mission = mission;
        _giftRetrieved = false;
        Clock.gameObject.SetActive(true);
        Gift.gameObject.SetActive(true);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(_giftRetrieved)
            return;

        _giftRetrieved = true;
        DofusPetsApi.Instance.GardenMissionFinish(_mission.Uid)
            .OnSuccess(() =>
            {
                GardenMissionManager.Instance.Missions().Remove(_mission);

                // The mission's Type string must parse as a GardenMissionType, or Enum.Parse
                // throws.
                var missionType = (GardenMissionType) Enum.Parse(typeof(GardenMissionType), _mission.Type);
                var dialog = Instantiate(GameHandler.Instance.GiftListPrefab);
                // Passes this component's callback on to the gift dialog.
                dialog.OnGiftRetrieved = OnGiftRetrieved;

                var looter = new GardenMissionLooter(missionType, dialog);
                looter.Loot();
            })
            .OnError(GiftDeleteError)
            .Call();
    }

    private static void GiftDeleteError(ApiException e)
    {
        Debug.LogWarning("Unable to delete garden mission : " + e.ErrorCode);

        var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        box.Message.text = TranslationBase.Instance.GetTranslationFor("GardenMissionDeleteError") +
                           " (" + e.ErrorCode + ")";
        box.SetDefaultButton(UiMessageBoxController.Color.Red, "OK");
        box.ScrollIn();
    }
}
