/*
 * Controls the shop dialog's lifetime and navigation. The back input destroys it, and pet gestures
 * are off while it is enabled. JumpTo opens the menu tab for an item's type, plus a sub-tab for
 * skins, decorations, backgrounds and currency packs, then selects that item in the article panel.
 */
using System;
using UnityEngine;

public class ShopDialog : MonoBehaviour {
    public ShopMenuController MenuController;

    private void Awake() {
        var input = GlobalInputManager.Instance;
        if (input != null) {
            // Registered only when an input manager exists; back destroys the whole dialog, which
            // also runs OnDisable and turns gestures back on.
            input.OnBack(() => Destroy(gameObject));
        }
    }

    private void OnEnable() {
        var petGesture = PetGestures.Instance;
        if (petGesture != null) {
            petGesture.Activate(false);
        }
    }

    private void OnDisable() {
        var petGesture = PetGestures.Instance;
        if (petGesture != null) {
            petGesture.Activate(true);
        }
    }

    public void JumpTo<T>(T item) where T : ItemInfo{
        switch (item.ItemType) {
            case ItemType.None:
                MenuController.OpenPacks();
                break;
            case ItemType.Food:
                MenuController.OpenFood();
                break;
            case ItemType.Treatment:
                MenuController.OpenTreatment();
                break;
            case ItemType.Skin:
                MenuController.OpenCusto();
                // An item typed Skin has to be a SkinItemInfo; the cast gives null otherwise, and
                // reading SkinType then throws.
                switch ((item as SkinItemInfo).SkinType) {
                    case SkinType.HEAD:
                        MenuController.MenuCusto.OpenHat();
                        break;
                    case SkinType.FACE:
                        MenuController.MenuCusto.OpenMask();
                        break;
                    case SkinType.ACCESSORY:
                        MenuController.MenuCusto.OpenAccessory();
                        break;
                    default:
                        // Throws after OpenCusto has already run, so the custo tab stays open but
                        // no article is selected.
                        throw new ArgumentOutOfRangeException();
                }
                break;
            case ItemType.Decoration:
                MenuController.OpenCusto();
                MenuController.MenuCusto.OpenDeco();
                break;
            case ItemType.Background:
                MenuController.OpenCusto();
                MenuController.MenuCusto.OpenBg();
                break;
            case ItemType.KamasPack:
                MenuController.OpenMoney();
                MenuController.MenuMoney.OpenKamas();
                break;
            case ItemType.GemsPack:
                MenuController.OpenMoney();
                MenuController.MenuMoney.OpenGems();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        // Reached only after a tab matching the type was opened; unknown types throw before this
        // line.
        MenuController.PanelArticles.Select(item);
    }

    public void JumpToTuto() {
        MenuController.OpenTreatmentEmpty();
    }
}
