/*
 * Offline startup that rebuilds the player from the local save, or creates a new local account
 * when none exists. Start marks the connection offline, loads the saved account and its items into
 * User, then looks for a saved pet to choose between starting the game and hatching an egg. A
 * fresh account gets its name from a message box input and is saved before egg creation. The two
 * constructor actions are the only ways forward; the other exit is the login scene, reached when
 * the saved item list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LoadLocal
{
    /// <summary>
    /// Called when there is no pet yet, both for a new account and for an existing account without
    /// a saved pet.
    /// </summary>
    private readonly Action _eggCreation;
    /// <summary>
    /// Called only after GameHandler has received the pet data.
    /// </summary>
    private readonly Action _gameCreation;

    public LoadLocal(Action gameCreation, Action eggCreation)
    {
        _gameCreation = gameCreation;
        _eggCreation = eggCreation;
    }

    public void Start()
    {
        Debug.Log("AccountLoad");
        ConnectionType.Instance.Type = ConnectionType.CType.Offline;
        var localAccount = LocalSaveManager.LoadAccount();
        if (localAccount != null)
        {
            var localInventory = LocalSaveManager.LoadLocalInventory();
            // A separate local inventory save takes precedence: when it exists its DEPRECATEDItems
            // are used and the items stored on the account are ignored.
            var items = localInventory != null
                ? localInventory.DEPRECATEDItems.Select(InventoryUtils.SerializedItem).ToList()
                : localAccount.Items.Select(InventoryUtils.SerializedItem).ToList();
            // An empty item list counts as an unusable save: User is left untouched, neither
            // action runs, and OK returns to the login scene.
            if (items.IsNotEmpty())
            {
                User.Instance.FromLocal(localAccount, items);
            }
            else
            {
                var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
                messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("VerifyConnection");
                messageBox.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"),
                    () => { SceneHandler.Load("Scenes/Login"); });
                messageBox.ScrollIn();
                return;
            }

            MenkoiGet();
            return;
        }

        // No saved account at all, so the player is prompted to create one.
        AccountCreate();
    }

    private void AccountCreate()
    {
        Debug.Log("AccountCreate");
        var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        box.Message.text = TranslationBase.Instance.GetTranslationFor("AccountCreateTitle");
        box.AddInput("name", TranslationBase.Instance.GetTranslationFor("AccountCreateField"),
            TranslationBase.Instance.GetTranslationFor("AccountCreatePlaceHolder"));
        // Runs on OK: starts the player at 100 gold and 10 gems with an empty inventory, and saves
        // the account before handing over to egg creation.
        box.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"), () =>
        {
            User.Instance.Gold = 100;
            User.Instance.Gems = 10;
            User.Instance.Name = box.GetInput("name");
            Inventory.Instance.Initialize(new List<Item.SerializedItem>());
            SaveManager.Instance.SaveAccount();
            _eggCreation();
        });
        box.ScrollIn();
    }

    private void MenkoiGet()
    {
        Debug.Log("MenkoiGet");
        var pet = LocalSaveManager.LoadPet();
        // A missing pet save sends an existing account to egg creation instead of the game.
        if (pet != null)
        {
            StartGame(pet);
        }
        else
        {
            StartEggCreation();
        }
    }

    private void StartGame(com.evlefen.LocalSave.PbLocalSave.Types.PbPet pet)
    {
        // The achievement manager is switched on only on this path, not before egg creation.
        AchievementManager.Instance.gameObject.SetActive(true);
        Debug.Log("StartGame");

        var petData = new PetData();
        petData.FromLocal(pet);
        GameHandler.Instance.SetPetData(petData);
        _gameCreation();
    }

    private void StartEggCreation()
    {
        Debug.Log("StartEggCreation");
        _eggCreation();
    }
}
