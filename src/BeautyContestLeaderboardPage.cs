/*
 * Shows a beauty contest leaderboard as a ranked list of row views, either for the player's
 * friends or for a chosen league, and previews the pet of the selected row. Refresh clears the
 * list for the current mode and calls UpdateLeaderBoard. UpdateLeaderBoard either redraws from the
 * cached list or fetches data and hands it to a coroutine that loads entries one at a time. After
 * each entry loads, it is added, the list is re-sorted by Elo and the whole list is redrawn
 * through FillLeaderboardWith, which selects rank 1. Selecting a row rebuilds a reused placeholder
 * pet for the animation handler and passes the pet to BeautyContestPetView.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using IO.Swagger.Client;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;
using UnityEngine.UI;
using Account = Com.Pelnerix.Dofuspets.Swagger.Model.Account;
using Friend = Com.Pelnerix.Dofuspets.Swagger.Model.Friend;

public class BeautyContestLeaderboardPage : MonoBehaviour
{
    public PetAnimationHandler PetAnimationHandler;
    public BeautyContestPetView BeautyContestPetView;
    public GameObject CandidateViewPrefab;
    public Transform LeaderBoardListParent;

    /// <summary>
    /// Reused for every selection: SelectCandidate overwrites its fields and skin list instead of
    /// creating a new pet, and Start gives it its PetData.
    /// </summary>
    private readonly PetDataController _fakePet = new PetDataController();

    /// <summary>
    /// Static, so both lists outlive this component and are shared by every instance; each pairs a
    /// display name with its candidate and is kept sorted by descending Elo.
    /// </summary>
    private static List<KeyValuePair<string, Com.Pelnerix.Dofuspets.Swagger.Model.BeautyContestCandidate>> _friendsCandidates = new List<KeyValuePair<string, Com.Pelnerix.Dofuspets.Swagger.Model.BeautyContestCandidate>>();
    private static List<KeyValuePair<string, Com.Pelnerix.Dofuspets.Swagger.Model.BeautyContestCandidate>> _globalCandidates = new List<KeyValuePair<string, Com.Pelnerix.Dofuspets.Swagger.Model.BeautyContestCandidate>>();

    /// <summary>
    /// League whose Elo maximum is sent with the global request; it changes only through
    /// ChangeLeague.
    /// </summary>
    private BeautyContestLeague _currentLeague = BeautyContestLeague.DIAMOND;

    /// <summary>
    /// Chooses which list and which data source this page uses: the friends board or the global
    /// league board.
    /// </summary>
    public bool Friends;

    public GameObject ButtonRefreshButton;

    /// <summary>
    /// The league buttons, from BRONZE to DIAMOND.
    /// </summary>
    public List<Button> LeagueButtons = new List<Button>();

    private GameObject _loadingCanvas;
    private BeautyContestLeaderboardCandidate _selectedCandidate;
    void Start()
    {
        _fakePet.PetData = new PetData();
        ButtonRefreshButton.GetComponent<Button>().onClick.AddListener(Refresh);
        for (int i = 0; i < LeagueButtons.Count; i++)
        {
            // Copied into a local so each listener captures its own value; all the lambdas share
            // the loop variable, so without the copy each would see its final value. The button at
            // index i passes league i + 1.
            int league = i + 1;
            LeagueButtons[i].onClick.AddListener(() => ChangeLeague(league));
        }
    }

    void OnEnable()
    {
        // Fetches only when the list for the current mode is empty, so re-enabling the page reuses
        // data already loaded, even data loaded by another instance.
        if (_friendsCandidates.Count == 0 && Friends || _globalCandidates.Count == 0 && !Friends)
            Refresh();
    }

    private void UpdateLeaderBoard()
    {
        // The network callbacks below destroy this loading overlay once their request returns.
        _loadingCanvas = Instantiate(GameHandler.Instance.GenericLoadingCanvas);

        if (Friends)
        {
            if (_friendsCandidates.Count > 0)
            {
                FillLeaderboardWith(_friendsCandidates);
            }
            else
            {
                NetCache.Instance.Friends(friends =>
                {
                    Destroy(_loadingCanvas);

                    // With no friends there is nothing to load, so the coroutine is not started.
                    if (friends.Count <= 0)
                    {
                        return;
                    }

                    StartCoroutine(LoadFriends(friends));
                }, false);
            }
        }
        else if (_globalCandidates.Count > 0)
        {
            FillLeaderboardWith(_globalCandidates);
        }
        else
        {
            // The second callback passed to CurrentSeason only removes the overlay.
            BeautyContestManager.Instance.CurrentSeason(season =>
            {
                // Requests candidates for the season uid, capped by the Elo maximum of the current
                // league.
                DofusPetsApi.Instance
                    .BeautyContestLeaderboard(season.Uid, BeautyContestManager.Instance.GetEloMaxFromLeague(_currentLeague))
                    .OnSuccess(result =>
                    {
                        // LoadAccounts resolves the accounts one by one to get each display name
                        // before the rows are drawn.
                        StartCoroutine(LoadAccounts(result));
                        Destroy(_loadingCanvas);
                    })
                    .OnError(e =>
                    {
                        Debug.LogWarning("Unable to create BeautyContestLeaderboard : " + e.ErrorCode + " > " + e.ErrorContent);
                        Destroy(_loadingCanvas);
                        // No rows of the league shown before.
                        FillLeaderboardWith(_globalCandidates);

                        var box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
                        box.Message.text = TranslationBase.Instance.GetTranslationFor("BeautyContestNotEnoughCandidates");
                        box.AddButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"), null);
                        box.ScrollIn();
                    })
                    .Call();
            },()=>{Destroy(_loadingCanvas);});
        }
    }
    

    public void ChangeLeague(int league)
    {
        // The value comes from the button index mapping set up in Start; choosing the league
        // already shown returns early, so nothing is refetched.
        var l = (BeautyContestLeague) league;
        if (_currentLeague == l)
            return;
        _currentLeague = l;
        Refresh();
    }

    public void Refresh()
    {
        // Stays hidden until a load coroutine finishes, so the button cannot start another load
        // partway through.
        ButtonRefreshButton.SetActive(false);
        if (Friends)
            _friendsCandidates.Clear();
        else
            _globalCandidates.Clear();
        UpdateLeaderBoard();
    }

    private IEnumerator LoadAccounts(List<Com.Pelnerix.Dofuspets.Swagger.Model.BeautyContestCandidate> result)
    {
        // Entries are processed strictly in sequence: each waits for its callback to set loaded
        // before the next one is dequeued. Empty input skips the loop and re-enables refresh at
        // once.
        var queue = new Queue<Com.Pelnerix.Dofuspets.Swagger.Model.BeautyContestCandidate>(result);
        while (queue.Count > 0)
        {
            bool loaded = false;
            LoadAccount(queue.Dequeue(), () => loaded = true);
            yield return new WaitUntil(()=>loaded);
        }
        ButtonRefreshButton.SetActive(true);
    }

    private void LoadAccount(Com.Pelnerix.Dofuspets.Swagger.Model.BeautyContestCandidate candidate, Func<bool> callBack)
    {
        NetCache.Instance.Account(candidate.Account,
            acc =>
            {
                _globalCandidates.Add(new KeyValuePair<string, Com.Pelnerix.Dofuspets.Swagger.Model.BeautyContestCandidate>(acc.Name, candidate));
                // The comparator b minus a sorts by descending Elo and counts a missing Elo as 0;
                // for a at 1200 and b at 1500 it returns 300, which places 1500 first.
                _globalCandidates.Sort((a, b) => b.Value.Elo.GetValueOrDefault() - a.Value.Elo.GetValueOrDefault());
                // The whole list is redrawn after every addition, so the board grows row by row as
                // accounts arrive.
                FillLeaderboardWith(_globalCandidates);
                callBack.Invoke();
            });
        
    }
    


    /// <summary>
    /// Same sequential pattern as LoadAccounts, but it fetches each friend's entry and labels the
    /// row with the friend's nickname.
    /// </summary>
    private IEnumerator LoadFriends(IEnumerable<Friend> friends)
    {
        var queue = new Queue<Friend>(friends);
        while (queue.Count > 0)
        {
            bool loaded = false;
            LoadFriend(queue.Dequeue(), () => loaded = true);
            yield return new WaitUntil(()=>loaded);
        }
        ButtonRefreshButton.SetActive(true);
    }

    private void LoadFriend(Friend friend, Func<bool> callBack)
    {
        BeautyContestManager.Instance.CurrentSeason(season =>
        {
            // Fetches this friend's candidate entry for the current season.
            DofusPetsApi.Instance.BeautyContestGet(season.Uid, friend.Account)
                .OnSuccess(result =>
                {
                    _friendsCandidates.Add(new KeyValuePair<string, Com.Pelnerix.Dofuspets.Swagger.Model.BeautyContestCandidate>(friend.NickName, result));
                    _friendsCandidates.Sort((a, b) => b.Value.Elo.GetValueOrDefault() - a.Value.Elo.GetValueOrDefault());
                    FillLeaderboardWith(_friendsCandidates);
                    callBack.Invoke();
                })
                .OnError(e =>
                {
                    Debug.LogWarning("Unable to create BeautyContestLeaderboard : " + e.ErrorCode + " > " + e.ErrorContent);
                    // Errors still invoke the callback so the waiting coroutine moves on to the
                    // next friend.
                    callBack.Invoke();
                })
                .Call();
        }, () =>
        {
            Debug.LogWarning("Unable to create BeautyContestLeaderboard");
            callBack.Invoke();
        });
    }
    
    private void FillLeaderboardWith(List<KeyValuePair<string, Com.Pelnerix.Dofuspets.Swagger.Model.BeautyContestCandidate>> result)
    {
        // Unity defers Destroy to the end of the frame, so the old rows are removed after the new
        // ones have been added in the same frame.
        foreach (Transform child in LeaderBoardListParent)
            Destroy(child.gameObject);

        // Ranks follow list order starting at 1, so the list must already be sorted.
        int rank = 1;
        result.ForEach(c =>
        {
            var item = Instantiate(CandidateViewPrefab);
            var beautyContestLeaderboardCandidate = item.GetComponent<BeautyContestLeaderboardCandidate>();
            beautyContestLeaderboardCandidate.Init(c.Value.Pet, c.Value.Elo.GetValueOrDefault(), rank, c.Key);
            // The top row is selected on every redraw, so the preview follows rank 1 whenever the
            // order changes.
            if (rank == 1)
                SelectCandidate(beautyContestLeaderboardCandidate);
            beautyContestLeaderboardCandidate.Selected(rank == 1);
            // SetParent keeps the world transform by default, so the local scale is reset to one
            // afterwards.
            item.transform.SetParent(LeaderBoardListParent);
            item.transform.localScale = Vector3.one;
            item.GetComponent<Button>().onClick.AddListener(() => SelectCandidate(beautyContestLeaderboardCandidate));
            rank++;
        });
    }
    

    

    private void SelectCandidate(BeautyContestLeaderboardCandidate beautyContestLeaderboardCandidate)
    {
        var pet = beautyContestLeaderboardCandidate.Pet;
        // Unity's truth test on an object is false once that object has been destroyed.
        if (_selectedCandidate)
            _selectedCandidate.Selected(false);
        _selectedCandidate = beautyContestLeaderboardCandidate;
        _fakePet.PetData.Age = pet.Evolution.Age.GetValueOrDefault();
        _fakePet.PetData.EvolutionTypeId = pet.Evolution.Type.GetValueOrDefault();
        _fakePet.PetData.MenkoiTypeId = pet.Creation.Breed.GetValueOrDefault();
        // Cleared because the placeholder pet is reused; only hat, mask and accessory ids above 0
        // become skins.
        _fakePet.PetData.Skins.Clear();
        if (pet.Customization.Hat.GetValueOrDefault() > 0)
            _fakePet.PetData.Skins.Add(new SerializableSkin() {SkinType = SkinType.HEAD, ItemId = pet.Customization.Hat.GetValueOrDefault()});
        if (pet.Customization.Mask.GetValueOrDefault() > 0)
            _fakePet.PetData.Skins.Add(new SerializableSkin() {SkinType = SkinType.FACE, ItemId = pet.Customization.Mask.GetValueOrDefault()});
        if (pet.Customization.Accessory.GetValueOrDefault() > 0)
            _fakePet.PetData.Skins.Add(new SerializableSkin() {SkinType = SkinType.ACCESSORY, ItemId = pet.Customization.Accessory.GetValueOrDefault()});
        // Age and evolution type are used here exactly as the server sends them, while
        // BeautyContestPetView maps them through EvolutionManager first.
        PetAnimationHandler.PlugToData(_fakePet);
        PetAnimationHandler.ResetStaticAnim();
        PetAnimationHandler.PlayAnimLoop(AnimationSequences.HappySequence, true);
        beautyContestLeaderboardCandidate.Selected(true);
        BeautyContestPetView.InitPet(pet);
    }

    void Update()
    {

    }
}
