/*
 * Shows the room behind the pet from its saved data at Start and writes changes back:
 * SetBackground and UseDecoration update the pet data, redraw, notify PetDesireManager and save
 * the pet. The background is four sprites from one BackgroundItemInfo; decorations fill two top
 * and two bottom slots, and poo items go to PooManager instead.
 */
using UnityEngine;

/// <summary>
/// The room behind the pet: the background's four layers and the four corner decorations, as
/// the pet's data holds them. The item menu dresses it.
/// </summary>
public class BackgroundManager : MonoBehaviour
{
    public static BackgroundManager Instance;

    public SpriteRenderer Background01;
    public SpriteRenderer Background02;
    public SpriteRenderer Background03;
    public SpriteRenderer Background04;

    public Decoration TopLeftDecoration;
    public Decoration TopRightDecoration;
    public Decoration BottomLeftDecoration;
    public Decoration BottomRightDecoration;

    private void Awake()
    {
        // A second manager destroys itself so Instance keeps pointing at the first.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void OnDestroy()
    {
        // Only the registered instance clears the reference, so destroying a duplicate leaves it
        // intact.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Start()
    {
        PetData petData = GameHandler.Instance.PetDataController.PetData;
        // Without pet data nothing is shown; an unknown or non-background id keeps the current
        // sprites while the decorations still load.
        if (petData == null)
        {
            return;
        }
        ItemInfo info;
        if (ItemManager.Instance.ItemsInfos.TryGetValue(petData.Background, out info) && info is BackgroundItemInfo)
        {
            ShowBackground((BackgroundItemInfo) info);
        }
        TopLeftDecoration.InitWithItem(petData.TopLeftDecoration);
        TopRightDecoration.InitWithItem(petData.TopRightDecoration);
        BottomLeftDecoration.InitWithItem(petData.BottomLeftDecoration);
        BottomRightDecoration.InitWithItem(petData.BottomRightDecoration);
    }

    private void ShowBackground(BackgroundItemInfo info)
    {
        Background01.sprite = info.BackgroundTexture1;
        Background02.sprite = info.BackgroundTexture2;
        Background03.sprite = info.BackgroundTexture3;
        Background04.sprite = info.BackgroundTexture4;
    }

    public void SetBackground(BackgroundItemInfo info)
    {
        PetDataController data = GameHandler.Instance.PetDataController;
        // The id is stored before the desire check and the save, so both see the new background.
        data.PetData.Background = info.ItemId;
        ShowBackground(info);
        PetDesireManager.Instance.CheckDesire(data, PetDesireManager.DesireType.Backgrounds, info.ItemId);
        SaveManager.Instance.SavePet();
    }

    /// <summary>
    /// A poo item changes the pet's poos. A placed decoration is taken away; otherwise it goes
    /// to the first free slot of its row (floor: bottom, top: top), or replaces the left one.
    /// </summary>
    public void UseDecoration(DecorationItemInfo info)
    {
        PetDataController data = GameHandler.Instance.PetDataController;
        if (info.DecorationType == DecorationType.POO)
        {
            data.PetData.PooItemId = info.ItemId;
            if (PooManager.Instance != null)
            {
                PooManager.Instance.Refresh();
            }
        }
        else
        {
            bool top = info.DecorationType == DecorationType.TOP;
            Decoration left = top ? TopLeftDecoration : BottomLeftDecoration;
            Decoration right = top ? TopRightDecoration : BottomRightDecoration;
            // Using a decoration already placed in its row removes it, e.g. using the top-right
            // one again empties that slot; both slots full means the left one is replaced.
            if (left.ItemId == info.ItemId)
            {
                left.DeleteItem();
            }
            else if (right.ItemId == info.ItemId)
            {
                right.DeleteItem();
            }
            else if (left.ItemId <= 0)
            {
                left.SetDecoration(info);
            }
            else if (right.ItemId <= 0)
            {
                right.SetDecoration(info);
            }
            else
            {
                left.SetDecoration(info);
            }
            // Poo items skip this, as they change no slot.
            StoreSlots(data.PetData);
        }
        PetDesireManager.Instance.CheckDesire(data, PetDesireManager.DesireType.Decorations, info.ItemId);
        SaveManager.Instance.SavePet();
    }

    private void StoreSlots(PetData petData)
    {
        // Empty slots are stored as 0, even when a slot holds a negative id.
        petData.TopLeftDecoration = Mathf.Max(0, TopLeftDecoration.ItemId);
        petData.TopRightDecoration = Mathf.Max(0, TopRightDecoration.ItemId);
        petData.BottomLeftDecoration = Mathf.Max(0, BottomLeftDecoration.ItemId);
        petData.BottomRightDecoration = Mathf.Max(0, BottomRightDecoration.ItemId);
    }
}
