/*
 * Drives the garden screen: a pet list, a planet and the pet shown on it. Choosing the first pet
 * shows it at once. Choosing another plays a reusable DOTween sequence that hides the pet, rotates
 * the planet and shows the new selection after one second. The back input loads the main scene,
 * and a coroutine replays the star animation at random intervals.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Pelnerix.OMG.Audio;
using Com.Pelnerix.Dofuspets.Swagger.Api;
using DG.Tweening;
using GAF.Core;
using IO.Swagger.Client;
using UnityEngine;

public class GardenDialog : MonoBehaviour
{
    public GardenPlanet Planet;
    public GardenPetHandler Pet;
    public GardenList List;

    public GAFBakedMovieClip Stars;

    private GardenListItem _selectedItem;

    [HideInInspector]
    public GardenDialogMode Mode;

    private Sequence _planetRotateSequence;

    private void Awake()
    {
        var gil = GlobalInputManager.Instance;
        if (gil != null)
        {
            gil.OnBack(delegate
            {
                SceneHandler.Load("Scenes/main");
            }
                );
        }

        SwitchToGarden();

        List.OnSelected = OnPetSelected;

        // Built once and kept paused with SetAutoKill(false) so each selection can Restart it, and
        // OnDestroy kills it. The rotate callback sits just after the hide so they run in that
        // order. The one-second callback reads _selectedItem when it fires.
        _planetRotateSequence = DOTween.Sequence()
            .InsertCallback(0f, () => { Pet.Hide(); })
            .InsertCallback(0.000000001f, () => { Planet.Rotate(); })
            .InsertCallback(1f, () => { Pet.InitWith(_selectedItem.Pet); })
            .SetAutoKill(false)
            .Pause();

        StartCoroutine(PlayStars());
    }

    private void OnDestroy()
    {
        _planetRotateSequence.Kill();
    }

    public void SwitchToGarden()
    {
        Mode = GardenDialogMode.Garden;

        if (_selectedItem != null)
        {
            Pet.InitWith(_selectedItem.Pet);
        }
    }

    /// <summary>
    /// Expects a pet to have been selected already, since it reads _selectedItem.Pet directly.
    /// </summary>
    public void SwitchToActions()
    {
        Mode = GardenDialogMode.Actions;

        Pet.InitWith(_selectedItem.Pet);
    }

    private IEnumerator PlayStars()
    {
        while (true)
        {
            Stars.gotoAndPlay(0);
            // Waits a random 5 to 10 seconds between replays.
            yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 10f));
        }
    }

    private void OnPetSelected(GardenListItem item)
    {
        // Selections are ignored while the rotation plays, so the pet shown and the highlighted
        // item stay in step.
        if (_planetRotateSequence.IsPlaying())
            return;

        if (_selectedItem == null)
        {
            _selectedItem = item;
            _selectedItem.Select(true);

            Pet.InitWith(_selectedItem.Pet);
        }
        else
        {
            _selectedItem.Select(false);
            _selectedItem = item;
            _selectedItem.Select(true);

            _planetRotateSequence.Restart(true);
            AudioManager.Play("event:/GUI/GUI_WorldTurn");
        }
    }
}
