/*
 * One pet tile in the garden strip: it shows the pet's evolution sprite and a marker for its
 * mission, and it forwards taps and drags. Each frame it looks up the pet's mission in the shared
 * mission list, refreshes the marker, and asks the parent GardenList to re-sort when the mission
 * object has changed. A press stops the scroll and restarts a delayed tooltip sequence, and a
 * release selects the tile only if the scroll is at rest. Drags are passed on to the parent
 * ScrollRect, so dragging over a tile still scrolls the strip.
 */
using System;
using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GardenListItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler, IComparable<GardenListItem>
{
    /// <summary>
    /// The marker is red while a mission runs and green once it has ended.
    /// </summary>
    private static readonly Color ProgressColor = new Color32(200, 000, 000, 255);
    private static readonly Color EndedColor    = new Color32(000, 200, 000, 255);

    public Sprite BgBlue;
    public Sprite BgGrey;
    public Image  ImgBg;
    public Image  ImgPet;
    public Image  ImgFlappy;

    [HideInInspector]
    public GardenPet Pet;
    [HideInInspector]
    public GardenMission Mission;

    [HideInInspector]
    public Action<GardenListItem> OnSelected;

    private ScrollRect   _scrollRect;
    private Sequence     _tooltipSequence;

    private GardenDialog _gardenDialog;
    private GardenList   _gardenList;
    private UiItemTooltip    _tooltip;

    /// <summary>
    /// These parent lookups run in Awake, so the item must be created under a GardenList, a
    /// GardenDialog and a ScrollRect.
    /// </summary>
    private void Awake()
    {
        _gardenList    = GetComponentInParent<GardenList>();
        _gardenDialog  = GetComponentInParent<GardenDialog>();
        _scrollRect    = GetComponentInParent<ScrollRect>();

        // SetAutoKill(false) and Pause keep this 0.2 s sequence reusable: a press restarts it,
        // DisableTooltip rewinds it, and OnDestroy kills it.
        _tooltipSequence = DOTween.Sequence()
                                  .InsertCallback(0.2f, EnableTooltip)
                                  .SetAutoKill(false)
                                  .Pause();
    }

    private void OnDestroy()
    {
        _tooltipSequence.Kill();
    }

    public void Init(GardenPet pet)
    {
        Pet = pet;
        Mission = GardenMissionManager.Instance.Missions().Find(m => m.Pet == Pet.Uid);

        // Missing evolution values fall back to 0 before the sprite lookup.
        int breed = pet.Creation.Breed ?? 0;
        int age   = pet.Evolution.Age ?? 0;
        int type  = pet.Evolution.Type ?? 0;
        ImgPet.sprite = BetterPetSpriteUtils.EvolutionSprite(breed, age, type);

        ImgFlappy.gameObject.SetActive(false);
    }

    void Update()
    {
        if (Input.touchCount > 1)
        {
            DisableTooltip();
        }

        UpdateFlappy();

        GardenMission newMission = GardenMissionManager.Instance.Missions().Find(m => m.Pet == Pet.Uid);
        // The check compares object identity, so Sort runs only when the mission appears,
        // disappears or is replaced by another object, not on every frame.
        if (ReferenceEquals(Mission, newMission))
        {
            return;
        }

        Mission = newMission;
        _gardenList.Sort();
    }

    /// <summary>
    /// The marker shows only in Actions mode and only when there is a mission; an ended mission is
    /// drawn green and flipped vertically (y scale -1).
    /// </summary>
    private void UpdateFlappy()
    {
        if (Mission == null || _gardenDialog.Mode != GardenDialogMode.Actions)
        {
            ImgFlappy.gameObject.SetActive(false);
            return;
        }

        ImgFlappy.gameObject.SetActive(true);
        bool ended = Mission.Ended();
        ImgFlappy.color = ended ? EndedColor : ProgressColor;
        ImgFlappy.rectTransform.localScale = ended ? new Vector3(1, -1, 1) : Vector3.one;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _scrollRect.StopMovement();
        _tooltipSequence.Restart();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        DisplayPet();
        DisableTooltip();
    }

    public void Select(bool selected)
    {
        ImgBg.sprite = selected ? BgGrey : BgBlue;
    }

    private void DisplayPet()
    {
        // Leftover velocity means the release ended a swipe, so the tile is not selected.
        if (_scrollRect.velocity != Vector2.zero)
        {
            return;
        }

        OnSelected(this);
    }

    private void EnableTooltip()
    {
    }

    private void DisableTooltip()
    {
        _tooltipSequence.Rewind();

        if (_tooltip == null)
        {
            return;
        }

        Destroy(_tooltip.gameObject);
        _tooltip = null;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        DisableTooltip();
        _scrollRect.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        _scrollRect.OnDrag(eventData);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _scrollRect.OnEndDrag(eventData);
    }

    /// <summary>
    /// Puts tiles with a mission before those without, then ended missions before running ones,
    /// then younger pets first. Comparing other before this reverses the bool order: if this has a
    /// mission and other has none, Compare(false, true) gives -1, so this tile comes first.
    /// </summary>
    public int CompareTo(GardenListItem other)
    {
        if (ReferenceEquals(this, other))
        {
            return 0;
        }

        if (ReferenceEquals(null, other))
        {
            return 1;
        }

        int cmpMissionStart = Comparer<bool>.Default.Compare(other.Mission != null, Mission != null);
        if (cmpMissionStart != 0)
        {
            return cmpMissionStart;
        }

        if (Mission != null && other.Mission != null)
        {
            int cmpMissionEnd = Comparer<bool>.Default.Compare(other.Mission.Ended(), Mission.Ended());
            if (cmpMissionEnd != 0)
            {
                return cmpMissionEnd;
            }
        }

        // DateTime.Parse uses the current culture and throws FormatException on a string it cannot
        // read.
        DateTime b1 = DateTime.Parse(Pet.Creation.BirthDate);
        DateTime b2 = DateTime.Parse(other.Pet.Creation.BirthDate);

        int cmpBirth = Comparer<DateTime>.Default.Compare(b2, b1);
        return cmpBirth;
    }
}
