/*
 * A button that starts a garden mission of its configured Type for the pet given through InitWith.
 * A click posts the creation request. On success the returned mission joins the shared mission
 * list and OnMissionCreated fires; on failure a translated message box shows the error code. The
 * _missionSent flag ignores further clicks until the request answers either way.
 */
using System;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Client;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class GardenMissionButton : MonoBehaviour
{
    /// <summary>
    /// The type's name is the string sent to the server, and GardenMru matches it against
    /// mission.Type to find this button's bundle image.
    /// </summary>
    public GardenMissionType Type;

    public Image Bundle;

    [HideInInspector]
    public GardenPet Pet;

    [HideInInspector]
    public Action OnMissionCreated;

    private Button _button;

    private bool _missionSent;

    void Awake()
    {
        _button = GetComponent<Button>();
    }

    void OnEnable()
    {
        _button.onClick.AddListener(LaunchMission);
    }

    void OnDisable()
    {
        _button.onClick.RemoveListener(LaunchMission);
    }

    public void InitWith(GardenPet pet)
    {
        Pet = pet;
    }

    private void LaunchMission()
    {
        if (_missionSent)
        {
            return;
        }

        // Set before the request starts and cleared in both callbacks, so only one creation
        // request per button is in flight at a time.
        _missionSent = true;

        DofusPetsApi.Instance.GardenMissionCreate(Pet.Uid, Type.ToString())
                    .OnSuccess((GardenMission mission) =>
                               {
                                   _missionSent = false;

                                   Debug.LogWarning("Garden mission created : " + mission.Uid);
                                   // Once the mission is in the shared list, the pet's
                                   // GardenListItem sees it on its next Update and re-sorts the
                                   // strip.
                                   GardenMissionManager.Instance.Missions().Add(mission);
                                   if (OnMissionCreated != null)
                                   {
                                       OnMissionCreated();
                                   }
                               })
                    .OnError((ApiException e) =>
                             {
                                 _missionSent = false;
                                 
                                 Debug.LogWarning("Unable to send garden mission creation : " + e.ErrorCode);

                                 UiMessageBoxController controllerOnError = MessageBox2.Instance.Create();
                                 controllerOnError.Message.text = TranslationBase.Instance.GetTranslationFor("GardenMissionCreateError") + " (" + e.ErrorCode + ")";
                                 controllerOnError.SetDefaultButton(UiMessageBoxController.Color.Red,"OK", null);
                                 controllerOnError.ScrollIn();
                             })
                    .Call();
    }
}
