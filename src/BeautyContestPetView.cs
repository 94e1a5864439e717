/*
 * Renders one contest entry as a frozen picture: the pet held on a chosen animation frame, its
 * poos, a four-layer background and four corner decorations. InitPet fills a placeholder pet from
 * the entry's data, plugs it into the animation handler, stops the clip on a set frame and then
 * sets the scenery. Zoom toggles a close-up that tweens this view to the origin at triple scale
 * and hides every other active view, restoring them on the next toggle.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Com.Pelnerix.Dofuspets.Swagger.Model;

public class BeautyContestPetView: MonoBehaviour
{
    public SpriteRenderer BgLayer01;
    public SpriteRenderer BgLayer02;
    public SpriteRenderer BgLayer03;
    public SpriteRenderer BgLayer04;
    public SpriteRenderer TopLeftDecoration;
    public SpriteRenderer TopRightDecoration;
    public SpriteRenderer BottomLeftDecoration;
    public SpriteRenderer BottomRightDecoration;

    public PetAnimationHandler PetAnimationHandler;
    
    [HideInInspector]
    public BeautyContestPet BeautyContestPet;

    public PooDisplayer PooDisplayer;
    
    public Text PlayerPetname;

    public GameObject PictureRoot;

    private readonly PetDataController _fakePet = new PetDataController();

    /// <summary>
    /// Starts false, so the first Zoom always enters zoom mode and creates _lazyOthers before it is
    /// read.
    /// </summary>
    private bool _zoomMode;
    
    private Vector3 _basePosition;
    /// <summary>
    /// Views hidden on entering zoom, kept so that exactly these are reactivated on leaving it.
    /// </summary>
    private List<BeautyContestPetView> _lazyOthers;
    private float _baseScale;

    // Use this for initialization
    void Start()
    {
        // Unity runs OnEnable before Start, so on first activation OnEnable shows PictureRoot and
        // this line hides it again if no pet has been set yet.
        if (BeautyContestPet == null && PictureRoot != null)
            PictureRoot.SetActive(false);
        // Saved as the targets Zoom tweens back to; only the x scale is kept, and it is applied to
        // all three axes.
        _basePosition = transform.position;
        _baseScale = transform.localScale.x;
    }

    private void OnEnable()
    {
        if (PictureRoot != null)
            PictureRoot.SetActive(true);
    }

    public void InitPet(BeautyContestPet beautyContestPet)
    {

        BeautyContestPet = beautyContestPet;
        if (PlayerPetname != null) PlayerPetname.text = BeautyContestPet.Creation.Name;
        // A missing animation index falls back to 0, and that index picks both the pose sequence
        // and the frame.
        var animIndex = beautyContestPet.AnimationIndex ?? 0;
        var evolution = beautyContestPet.Evolution;
        // The server's age and type are mapped through EvolutionManager to a local evolution
        // before being stored as ints.
        var localEvolution = EvolutionManager.Instance.GetEvolution(evolution.Age.GetValueOrDefault(), evolution.Type.GetValueOrDefault());
        // A new PetData is created on each call, so skins from a previous pet do not carry over.
        _fakePet.PetData = new PetData()
        {
            Age = (int) localEvolution.AgeType,
            EvolutionTypeId = (int) localEvolution.EvolutionType,
            MenkoiTypeId = beautyContestPet.Creation.Breed.GetValueOrDefault()
        };
        if (beautyContestPet.Customization.Hat.GetValueOrDefault() > 0)
            _fakePet.PetData.Skins.Add(new SerializableSkin() {SkinType = SkinType.HEAD, ItemId = beautyContestPet.Customization.Hat.GetValueOrDefault()});
        if (beautyContestPet.Customization.Mask.GetValueOrDefault() > 0)
            _fakePet.PetData.Skins.Add(new SerializableSkin() {SkinType = SkinType.FACE, ItemId = beautyContestPet.Customization.Mask.GetValueOrDefault()});
        if (beautyContestPet.Customization.Accessory.GetValueOrDefault() > 0)
            _fakePet.PetData.Skins.Add(new SerializableSkin() {SkinType = SkinType.ACCESSORY, ItemId = beautyContestPet.Customization.Accessory.GetValueOrDefault()});
        PetAnimationHandler.PlugToData(_fakePet);
        var clip = PetAnimationHandler.GafMovieClip;
        // Turns off automatic playback so the clip stays on the frame SetPosing chooses.
        clip.settings.playAutomatically = false;
        clip.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
        // The frame comes from AvailableSequencesFrame and the sequence from AvailableSequences,
        // both at the same index.
        SetPosing(MenuCamera.AvailableSequencesFrame[animIndex], animIndex);

        // Each stored poo position becomes a point with z set to 0, and every spawned poo gets the
        // entry's single poo item id.
        beautyContestPet.Poos.Select(poo => new SerializableVector3(poo.X.GetValueOrDefault(), poo.Y.GetValueOrDefault(), 0)).ToList().ForEach(v =>
        {
            var poo = PooDisplayer.SpawnPoo(v);
            poo.SetItemId(beautyContestPet.Customization.PooItemId.GetValueOrDefault());
        });
        
        InitBg(beautyContestPet.Customization);
        InitDeco(beautyContestPet.Decoration);
        if (PictureRoot != null)
            PictureRoot.SetActive(true);
    }
    
     public void SetPosing(int animationFrame, int sequenceIndex)
    {
        var gafClip = PetAnimationHandler.GafMovieClip;
        // Sets the middle part of the sequence without playing it, then jumps to the given frame
        // and holds it.
        gafClip.setSequence(MenuCamera.AvailableSequences[sequenceIndex].MiddleSequence, false);
        gafClip.gotoAndStop((uint)animationFrame);
    }

    private void InitBg(Customization custo)
    {
        var itemsInfos = ItemManager.Instance.ItemsInfos;
        var defaultBackgroundItemId = PetSettingsHandler.Instance.PetSettings.DefaultBackgroundItemId;
        // A background id of 0 or less uses the default background from the pet settings; if the
        // item is not a background, the layers keep their current sprites.
        var itemInfo = itemsInfos[(custo.Background.GetValueOrDefault() > 0 ? custo.Background.GetValueOrDefault() : defaultBackgroundItemId)] as BackgroundItemInfo;
        if (itemInfo == null)
            return;
        BgLayer01.sprite = itemInfo.BackgroundTexture1;
        BgLayer02.sprite = itemInfo.BackgroundTexture2;
        BgLayer03.sprite = itemInfo.BackgroundTexture3;
        BgLayer04.sprite = itemInfo.BackgroundTexture4;
    }

    private void InitDeco(Com.Pelnerix.Dofuspets.Swagger.Model.Decoration deco)
    {
        var itemsInfos = ItemManager.Instance.ItemsInfos;
        // Each corner is looked up separately; any id that is not a decoration clears that
        // corner's sprite.
        var d = itemsInfos[deco.TopLeft.GetValueOrDefault()] as DecorationItemInfo;
        TopLeftDecoration.sprite = d != null ? d.Icon : null;
        d = itemsInfos[deco.TopRight.GetValueOrDefault()] as DecorationItemInfo;
        TopRightDecoration.sprite = d != null ? d.Icon : null;
        d = itemsInfos[deco.BottomLeft.GetValueOrDefault()] as DecorationItemInfo;
        BottomLeftDecoration.sprite = d != null ? d.Icon : null;
        d = itemsInfos[deco.BottomRight.GetValueOrDefault()] as DecorationItemInfo;
        BottomRightDecoration.sprite = d != null ? d.Icon : null;
    }

    public void Zoom()
    {
        _zoomMode = !_zoomMode;
        EnableOthers(!_zoomMode);
        // Both tweens take 0.25 seconds. Zooming in moves the view to world x 0 and y 0, keeps the
        // stored z and scales it to 3; zooming out returns it to the stored position and scale.
        transform.DOMove(_zoomMode ? new Vector3(0,0, _basePosition.z) : _basePosition, 0.25f);
        transform.DOScale((_zoomMode ? 3 : _baseScale) * Vector3.one, 0.25f);
    }

    private void EnableOthers(bool enable)
    {
        if (enable)
        {
            _lazyOthers.ForEach(b => b.gameObject.SetActive(true));
            _lazyOthers.Clear();
        }
        else
        {
            _lazyOthers = new List<BeautyContestPetView>();
            // FindObjectsOfType returns only active objects, so views that were already inactive
            // are not recorded and stay inactive after zoom ends.
            FindObjectsOfType<BeautyContestPetView>().ForEach(b =>
            {
                if (b  == this)
                    return;
                _lazyOthers.Add(b);
                b.gameObject.SetActive(false);
            });
        }
    }
}
