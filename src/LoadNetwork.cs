/*
 * Online startup built as a chain of asynchronous calls, where each success handler starts the
 * next request and failures go to one of two error handlers. Singletons carry the state between
 * steps: PelnerixAccount and User are filled from the two account responses, and GameHandler
 * receives the pet. For both the account and the pet, a local save only replaces server data when
 * it has the same Uid and a strictly later SaveDate. The account result is saved and several
 * managers are refreshed before the pet is requested.
 */
using System;
using System.Linq;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using Com.Pelnerix.Haapi.Swagger.Api;
using IO.Swagger.Client;
using UnityEngine;
using Account = Com.Pelnerix.Dofuspets.Swagger.Model.Account;

/// <summary>
/// Online startup. It fetches the Pelnerix account, then the DofusPets account, merges that with the
/// local save, and then loads the pet. All four actions must be set before Start, because every
/// outcome ends in one of them.
/// </summary>
public class LoadNetwork
{
    public Action GoToEggCreation;
    public Action GoToMain;
    public Action GoToLogin;
    public Action OnNoNetwork;

    public LoadNetwork()
    {
    }

    public void Start()
    {
        Debug.Log("[LOAD NETWORK] Pelnerix AccountGet");
        ConnectionType.Instance.Type = ConnectionType.CType.Online;

        PelnerixApi.Instance.AccountGet()
            .OnSuccess(AccountGet)
            .OnError(AccountGetError)
            .Call();
    }

    /// <summary>
    /// Public, but used here as the success callback of the first request; it stores the Pelnerix
    /// account before asking for the DofusPets account.
    /// </summary>
    public void AccountGet(RAccountApi<Com.Pelnerix.Haapi.Swagger.Model.Account> account)
    {
        Debug.Log("[LOAD NETWORK] DofusPets AccountGet");
        PelnerixAccount.Instance.FromNetwork(account.Data);
        DofusPetsApi.Instance.AccountGet(null)
            .OnSuccess(MenkoiGet)
            .OnError(AccountGetError)
            .Call();
    }

    private void MenkoiGet(Account account)
    {
        Debug.Log("[LOAD NETWORK] MenkoiGet");

        // Server data wins unless the local account has the same Uid, a non-empty item list and a
        // newer SaveDate.
        var localAccount = LocalSaveManager.LoadAccount();

        if (localAccount == null)
        {
            User.Instance.FromNetwork(account);
        }
        else if (localAccount.Uid != account.Uid)
        {
            User.Instance.FromNetwork(account);
        }
        else
        {
            var localInventory = LocalSaveManager.LoadLocalInventory();
            var items = localInventory != null
                ? localInventory.DEPRECATEDItems.Select(InventoryUtils.SerializedItem).ToList()
                : localAccount.Items.Select(InventoryUtils.SerializedItem).ToList();
            if (items.IsEmpty())
            {
                User.Instance.FromNetwork(account);
            }
            else
            {
                // An empty SaveDate becomes DateTime.MinValue, so it loses to any set date; when
                // both are empty the dates are equal and the strict comparison picks the server.
                var localDate = string.IsNullOrEmpty(localAccount.SaveDate)
                    ? DateTime.MinValue
                    : DateTime.Parse(localAccount.SaveDate);
                var networkDate = string.IsNullOrEmpty(account.SaveDate)
                    ? DateTime.MinValue
                    : DateTime.Parse(account.SaveDate);
                if (localDate > networkDate)
                {
                    User.Instance.FromLocal(localAccount, items);
                }
                else
                {
                    User.Instance.FromNetwork(account);
                }
            }
        }

        // The account is saved whichever source won, before any manager refresh or pet request.
        SaveManager.Instance.SaveAccount();

        // These refreshes are only started here; the pet request below does not wait for them.
        AchievementManager.Instance.gameObject.SetActive(true);
        GardenMissionManager.Instance.Refresh(null);
        FriendsManager.Instance.Refresh();
        VersusRequestManager.Instance.Refresh();
        VersusResultManager.Instance.Refresh();
        IncubatorManager.Instance.Refresh();
        DofusPetsApi.Instance.MenkoiGet(null)
            .OnSuccess(StartGame)
            .OnError(MenkoiGetError)
            .Call();
    }

    private void AccountGetError(ApiException e)
    {
        Debug.Log("[LOAD NETWORK] Login");
        // Error code 0 is treated as no network; any other code shows a box with the code, and OK
        // goes to login.
        if (e.ErrorCode == 0)
        {
            OnNoNetwork();
        }
        else
        {
            var messageBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
            messageBox.Message.text = TranslationBase.Instance.GetTranslationFor("LoadingError") + " (" + e.ErrorCode + ")";
            messageBox.SetDefaultButton(UiMessageBoxController.Color.Red,
                TranslationBase.Instance.GetTranslationFor("OK"), () => { GoToLogin(); });
            messageBox.ScrollIn();
        }
    }

    private void StartGame(Menkoi menkoi)
    {
        Debug.Log("[LOAD NETWORK] StartGame");

        var petData = new PetData();
        var localMenkoi = LocalSaveManager.LoadPet();
        // Same merge rule as the account: the local pet is used only with a matching Uid and a
        // strictly newer SaveDate, and an empty date counts as the oldest possible.
        if (localMenkoi == null)
        {
            petData.FromNetwork(menkoi);
        }
        else if (localMenkoi.Uid != menkoi.Uid)
        {
            petData.FromNetwork(menkoi);
        }
        else
        {
            var localDate = string.IsNullOrEmpty(localMenkoi.SaveDate) ? DateTime.MinValue : DateTime.Parse(localMenkoi.SaveDate);
            var networkDate = string.IsNullOrEmpty(menkoi.SaveDate) ? DateTime.MinValue : DateTime.Parse(menkoi.SaveDate);
            if (localDate > networkDate)
            {
                petData.FromLocal(localMenkoi);
            }
            else
            {
                petData.FromNetwork(menkoi);
            }
        }

        GameHandler.Instance.SetPetData(petData);
        GoToMain();
    }

    private void MenkoiGetError(ApiException e)
    {
        Debug.Log("[LOAD NETWORK] StartEggCreation");

        // 404 means the server has no pet for this account, so the player hatches an egg; every
        // other code, including 0, goes to OnNoNetwork.
        if (e.ErrorCode == 404)
        {
            GoToEggCreation();
        }
        else
        {
            OnNoNetwork();
        }
    }
}
