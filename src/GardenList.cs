/*
 * Shows a horizontally scrolling strip of the player's garden pets, which stays hidden until a
 * server request for the pet list succeeds. Awake hides the strip, wires the two arrow buttons to
 * tween the scroll position one item width at a time, and requests the list. An empty result or an
 * API error raises a translated message box instead. FillWith rebuilds the children from prefab
 * instances, reorders them through the items' own comparison and hands the first one to
 * OnSelected, so OnSelected must be assigned before the request answers. Show can also jump the
 * scroll to a given pet one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using DG.Tweening;
using IO.Swagger.Client;
using Newtonsoft.Json.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Show and Hide switch visibility and input through this CanvasGroup rather than deactivating the
/// object, so the object stays active while hidden.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class GardenList : MonoBehaviour
{
    public Button         ArrowLeft;
    public Button         ArrowRight;
    public CanvasGroup    ScrollList;
    public GardenListItem ItemPrefab;
    public RectTransform  List;

    /// <summary>
    /// Called with the first item after each fill, and copied into every item as it is created, so
    /// reassigning it later does not reach items that already exist.
    /// </summary>
    [HideInInspector]
    public Action<GardenListItem> OnSelected;

    private void Awake()
    {
        Hide();

        ScrollRect scroll = ScrollList.GetComponent<ScrollRect>();

        // The end guards stop extra taps from tweening past 0 or 1; each tap moves by the fraction
        // Step returns, over half a second.
        ArrowLeft.onClick.AddListener(() =>
                                      {
                                          float position = scroll.horizontalNormalizedPosition;
                                          if (position <= 0f)
                                          {
                                              return;
                                          }

                                          scroll.DOHorizontalNormalizedPos(position - Step(), 0.5f);
                                      });

        ArrowRight.onClick.AddListener(() =>
                                       {
                                           float position = scroll.horizontalNormalizedPosition;
                                           if (position >= 1f)
                                           {
                                               return;
                                           }

                                           scroll.DOHorizontalNormalizedPos(position + Step(), 0.5f);
                                       });

        // On success with at least one pet, FillWith selects the first item before Show makes the
        // strip visible.
        DofusPetsApi.Instance.GardenList()
                    .OnSuccess((List<GardenPet> pets) =>
                               {
                                   if (pets.IsEmpty())
                                   {
                                       EmptyListError();
                                   }
                                   else
                                   {
                                       FillWith(pets);
                                       Show();
                                   }
                               })
                    .OnError(GetListError)
                    .Call();
    }

    /// <summary>
    /// Uses a green button, while a request failure uses a red one and appends the error code.
    /// </summary>
    private static void EmptyListError()
    {
        Debug.Log("Empty garden pet list");

        UiMessageBoxController controller = MessageBox2.Instance.Create();
        controller.Message.text = TranslationBase.Instance.GetTranslationFor("GardenPetsLoadError");
        controller.SetDefaultButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"), null);
        controller.ScrollIn();
    }

    private static void GetListError(ApiException e)
    {
        Debug.LogWarning("Unable to retrieve garden pets : " + e.ErrorCode);

        UiMessageBoxController controller = MessageBox2.Instance.Create();
        controller.Message.text = TranslationBase.Instance.GetTranslationFor("GardenPetsLoadError") + " (" + e.ErrorCode + ")";
        controller.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"), null);
        controller.ScrollIn();
    }

    /// <summary>
    /// Converts one item's width into a normalized scroll fraction, measured against the scrollable
    /// distance (list width minus viewport width). Example: list 1000, view 600 and item 100 give
    /// 100 / 400 = 0.25, so each arrow tap moves a quarter of the range. The first child's width
    /// stands for every item.
    /// </summary>
    private float Step()
    {
        float listWidth  = List.rect.width;
        float viewWidth  = ScrollList.GetComponent<RectTransform>().rect.width;
        float itemWidth  = List.childCount > 0 ? List.GetChild(0).GetComponent<RectTransform>().rect.width : 0f;
        float scrollable = listWidth - viewWidth;

        return itemWidth / scrollable;
    }

    /// <summary>
    /// Waits one frame so that new items and their layout exist before it searches for the pet by
    /// Uid.
    /// </summary>
    private IEnumerator ScrollTo(GardenPet pet)
    {
        yield return null;

        int index = CollectionUtils.IndexOf(List.GetComponentsInChildren<GardenListItem>(), item => item.Pet.Uid == pet.Uid);

        ScrollRect scroll = ScrollList.GetComponent<ScrollRect>();
        // Index times step, e.g. index 2 with a step of 0.25 gives position 0.5.
        scroll.horizontalNormalizedPosition = index * Step();
    }

    public void Show(GardenPet pet = null)
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        group.alpha          = 1f;
        group.interactable   = true;
        group.blocksRaycasts = true;

        if (pet != null)
        {
            StartCoroutine(ScrollTo(pet));
        }
    }

    /// <summary>
    /// Destroys the current items as well, so a later Show needs a FillWith to have content.
    /// </summary>
    public void Hide()
    {
        Clean();

        CanvasGroup group = GetComponent<CanvasGroup>();
        group.alpha          = 0f;
        group.interactable   = false;
        group.blocksRaycasts = false;
    }

    /// <summary>
    /// Clean deactivates the old items first, so the GetComponentsInChildren lookups here see only
    /// the new ones. First throws on an empty sequence; Awake calls this only for a non-empty list.
    /// </summary>
    public void FillWith(List<GardenPet> items)
    {
        Clean();
        items.ForEach(AddToList);
        Sort();

        OnSelected(GetComponentsInChildren<GardenListItem>().First());
    }

    /// <summary>
    /// Orders the items with GardenListItem.CompareTo and writes that order back as sibling indices
    /// under the list. Items also call this when their mission changes.
    /// </summary>
    public void Sort()
    {
        List<GardenListItem> items = GetComponentsInChildren<GardenListItem>().ToList();
        items.Sort();

        for (int i = 0; i < items.Count; i++)
        {
            items[i].transform.SetSiblingIndex(i);
        }
    }

    private void AddToList(GardenPet pet)
    {
        Debug.Log(pet.Creation.Name);

        // Parented with worldPositionStays false, and the scale is reset to one so the parent
        // canvas scale does not distort the item.
        GardenListItem item = Instantiate(ItemPrefab, List.transform, false);
        item.transform.localScale = Vector3.one;
        item.Init(pet);
        item.OnSelected = OnSelected;
    }

    private void Clean()
    {
        // Hidden at once, so that the lookups before the end of the frame skip the removed items.
        foreach (Transform child in List.transform)
        {
            child.gameObject.SetActive(false);
            Destroy(child.gameObject);
        }
    }
}
