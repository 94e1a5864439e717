/*
 * Holds the player account as one shared User.Instance: currencies, garden slots, daily visit
 * creeps, tutorial progress, mini-game saves, the evolution collection, pet transfer counts and
 * beauty contest state. The state is filled in two ways. FromNetwork reads it from the server
 * Account model, and FromLocal reads it from the protobuf PbAccount. ToNetwork and ToLocal write
 * it back out to those same formats. Both loaders call Reset first and then rebuild every
 * collection. Tutorials share one lock held in _tutorialRunning. Transfer counts are rebuilt from
 * server game actions and garden pets by CheckPetTransfers, updated locally by UnlockEvolution
 * through CheckTransferData, and read by MustPayTransfer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.evlefen.LocalSave;
using Com.Pelnerix.Dofuspets.Swagger.Api;
using Com.Pelnerix.Dofuspets.Swagger.Client;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using IO.Swagger.Client;
using UnityEngine;

/// <summary>
/// Plain class, not a MonoBehaviour; it starts coroutines on Tutos.Instance when it needs one.
/// </summary>
public class User
{
    /// <summary>
    /// Parameterless handler type used by the three currency-change events below.
    /// </summary>
    [HideInInspector]
    public delegate void UiEventHandler();

    /// <summary>
    /// Created when the type initializes; the code below reaches other singletons the same way and
    /// assumes this one instance.
    /// </summary>
    public static User Instance = new User();

    /// <summary>
    /// Holds the string returned by Xea.Of, never the raw number; null or empty reads back as 0.
    /// </summary>
    private string _gardenSlots;

    public List<MiniGameSave> MiniGameSaves = new List<MiniGameSave>();

    /// <summary>
    /// Daily counter paired with CreepsDate; InitVisitCreeps zeroes it once CreepsDate is no longer
    /// today.
    /// </summary>
    public int Creeps;

    public DateTime CreepsDate = DateTime.Now;

    /// <summary>
    /// Like _gardenSlots, these hold Xea.Of output and are written only through the Gold, Gems and
    /// Tokens setters.
    /// </summary>
    private string _gold;
    private string _gems;
    private string _tokens;

    /// <summary>
    /// -1 means no tutorial holds the lock; any other value is the id of the tutorial that holds
    /// it.
    /// </summary>
    private int _tutorialRunning = -1;
    /// <summary>
    /// Ids are added when a tutorial starts, not when it ends; ShowTutorial and SetTutorial check
    /// IsTutorialDone first to avoid duplicates.
    /// </summary>
    public List<int> Tutorials = new List<int>();
    
    public string BeautyContestSeason;
    /// <summary>
    /// -1 only until an account is loaded: FromNetwork writes 0 for a missing count and FromLocal
    /// copies the stored value.
    /// </summary>
    public int BeautyContestVoteCount = -1;
    public DateTime BeautyContestVoteStartDate { get; set; }
    /// <summary>
    /// Only stored and round-tripped here; no bit of it is read in this class.
    /// </summary>
    public int BeautyContestVoteBonusMask;
    
    /// <summary>
    /// Keyed by breed or pet type id; an entry with Age 4 and Evolution -1 marks that every
    /// evolution of that breed reached age 4.
    /// </summary>
    public Dictionary<int, List<CollectionEvolutionEntry>> CollectionEvolutionEntries = new Dictionary<int, List<CollectionEvolutionEntry>>();
    /// <summary>
    /// Breed id, then evolution type id (or -1 for the completed-set entry), then per-game counts
    /// for game ids 1, 3, 17 and 18 plus a MaxCount.
    /// </summary>
    public Dictionary<int, Dictionary<int, TransferGameData>> TransferSaveEntries = new Dictionary<int, Dictionary<int, TransferGameData>>();
    public int GardenSlots
    {
        // The stored string goes back through Xea.Of before int.Parse, so the getter relies on
        // that call returning decimal text; anything else makes int.Parse throw.
        get { return string.IsNullOrEmpty(_gardenSlots) ? 0 : int.Parse(Xea.Of(_gardenSlots)); }
        // Storing Xea.Of of the decimal text means the plain number is never kept in a field.
        set { _gardenSlots = Xea.Of(value.ToString()); }
    }

    public string Uid { get; set; }

    public string Name { get; set; }

    public DateTime CreationDate { get; set; }
    public DateTime SaveDate { get; set; }

    [HideInInspector]
    public event UiEventHandler OnGoldUpdate;
    /// <summary>
    /// Same storage scheme as GardenSlots, plus a change event.
    /// </summary>
    public int Gold
    {
        get { return string.IsNullOrEmpty(_gold) ? 0 : int.Parse(Xea.Of(_gold)); }
        set
        {
            // The value is stored before the event fires, so subscribers that read Gold see the
            // new amount; the event fires even when the value is unchanged.
            _gold = Xea.Of(value.ToString());
            if (OnGoldUpdate != null) OnGoldUpdate();
        }
    }

    [HideInInspector]
    public event UiEventHandler OnGemsUpdate;
    public int Gems
    {
        // Same pattern as Gold; Reset and both loaders fire OnGemsUpdate as they assign.
        get { return string.IsNullOrEmpty(_gems) ? 0 : int.Parse(Xea.Of(_gems)); }
        set
        {
            _gems = Xea.Of(value.ToString());
            if (OnGemsUpdate != null) OnGemsUpdate();
        }
    }

    [HideInInspector]
    public event UiEventHandler OnTokenUpdate;
    public int Tokens
    {
        // Same pattern as Gold, firing OnTokenUpdate.
        get { return string.IsNullOrEmpty(_tokens) ? 0 : int.Parse(Xea.Of(_tokens)); }
        set
        {
            _tokens = Xea.Of(value.ToString());
            if (OnTokenUpdate != null) OnTokenUpdate();
        }
    }

    // TUTORIALS

    public bool IsTutorialDone(int tutorialId)
    {
        // Linear search of the done list.
        return Tutorials.Contains(tutorialId);
    }

    /// <summary>
    /// Greys the screen and spawns an empty tutorial while no tutorial holds the lock, but does not
    /// take the lock itself.
    /// </summary>
    public void LockForTutorial()
    {
        if (_tutorialRunning != -1) return;
        Tutos.Instance.SetGreyBGEnable(true);
        Tutos.Instance.SpawnEmpty();
    }

    /// <summary>
    /// A second step of the tutorial that already holds the lock is allowed through, and any other
    /// tutorial is refused. The id is marked done and the account is saved on the first show, so
    /// the tutorial counts as done even if the player quits halfway. The lock stays taken until
    /// UnlockTuto with the same id or ForceUnlockTuto.
    /// </summary>
    public void ShowTutorial(int tutorialId, int tutoId, Action callback, params string[] arg)
    {
        if (_tutorialRunning != -1 && _tutorialRunning != tutorialId) return;

        if (!IsTutorialDone(tutorialId))
        {
            Tutorials.Add(tutorialId);
            SaveManager.Instance.SaveAccount();
        }

        _tutorialRunning = tutorialId;
        Tutos.Instance.SetGreyBGEnable(true);
        Tutos.Instance.Spawn(tutoId, null, callback, arg);
    }

    /// <summary>
    /// Returns true only when this call newly marks the tutorial done and takes the lock; the
    /// caller then has to display it, since nothing is spawned here.
    /// </summary>
    public bool SetTutorial(int tutorialId)
    {
        // This check uses > 0 rather than != -1, so a lock held by id 0 does not refuse here.
        if (_tutorialRunning > 0 && _tutorialRunning != tutorialId) return false;
        if (IsTutorialDone(tutorialId)) return false;
 
        Tutorials.Add(tutorialId);
        SaveManager.Instance.SaveAccount();
        
        _tutorialRunning = tutorialId;
        return true;
    }

    public void ForceUnlockTuto()
    {
        // Releases the lock whoever holds it.
        _tutorialRunning = -1;
    }
    
    public void UnlockTuto(int tutoID, float delay = 0)
    {
        // Only the holder can release the lock; calls with any other id do nothing.
        if (tutoID != _tutorialRunning) return;
        
        // With a positive delay the lock stays held, blocking other tutorials, until the coroutine
        // on Tutos.Instance finishes waiting.
        if (delay <= 0)
            _tutorialRunning = -1;
        else
            Tutos.Instance.StartCoroutine(SetTutoAvailable(delay, () =>
            {
                _tutorialRunning = -1;
            }));
    }

    static IEnumerator SetTutoAvailable(float delay, Action callback)
    {
        // WaitForSeconds runs on scaled time, so with Time.timeScale at 0 the release never comes.
        yield return new WaitForSeconds(delay);
        if (callback != null) callback();
    }

    /// <summary>
    /// Not written by ToNetwork or ToLocal.
    /// </summary>
    public string SessionId { get; set; }

    /// <summary>
    /// Builds a full server snapshot from this object, Inventory.Instance and
    /// AchievementManager.Instance.
    /// </summary>
    public Account ToNetwork()
    {
        // Dates use the round-trip pattern with seven fractional digits and the UTC offset, which
        // DateTime.Parse in FromNetwork reads back. Game entries are keyed by the save id as text,
        // so two saves with the same id make ToDictionary throw. Only achievements whose Value is
        // nonzero are sent, and SavedValue is the number written.
        return new Account
        {
            Uid = Uid,
            Name = Name,
            Gold = Gold,
            Gems = Gems,
            Tokens = Tokens,
            CreationDate = CreationDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            SaveDate = SaveDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            Garden = new Garden
            {
                Slots = GardenSlots
            },
            Visit = new Visit
            {
                Creeps = Creeps, CreepsDate = CreepsDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz")
            },
            Inventory = Inventory.Instance.ToNetwork(),
            Games = MiniGameSaves.ToDictionary(save => save.Id.ToString(), save => new Game
            {
                Level = save.Level,
                BestScore = save.BestScore,
                Missions = save.CurrentAchievements.ConvertAll(i => (int?)i),
                Level5Date = save.Level5Date.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
                Level10Date = save.Level10Date.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz")
            }),
            Tutorials = Tutorials.ConvertAll(i => (int?)i),
            Achievements = AchievementManager.Instance.GetAchievementList().Where((ach, idx) => ach.Value != 0)
                .ToDictionary(a => a.Id.ToString(), a => (int?)a.SavedValue),
            EvolutionCollection = CollectionEvolutionEntries.ToDictionary(
                p => p.Key.ToString(),
                p => new Collection
                {
                    Evolutions = p.Value.ConvertAll(a => new Evolution
                    {
                        Age = a.Age,
                        Type = a.Evolution,
                        Games = a.UnlockedGameIds.ConvertAll(i => (long?) i)
                    })
                }),
            PetTransfers = TransferSaveEntries.ToDictionary(p=>p.Key.ToString(),
            p=>new PetTransfer
            {
                PetTypeTransfers = p.Value.ToDictionary(p2 => p2.Key.ToString(),
                    p2 => new PetTypeTransfer
                    {
                        GameTransferCount = p2.Value.GameCounts.ToDictionary(p3 => p3.Key.ToString() , p3 => (int?)p3.Value),
                        MaxCount = p2.Value.MaxCount
                    })
            }),
            BeautyContest = new BeautyContest
            {
                Season = BeautyContestSeason,
                VoteCount = BeautyContestVoteCount,
                VoteStartDate = BeautyContestVoteStartDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
                VoteBonusMask = BeautyContestVoteBonusMask
            }
        };
    }

    /// <summary>
    /// Starts with Reset, then fills every field from the server model. Missing currencies become
    /// 0, missing garden slots become 1, and missing dates become now. It ends with
    /// CheckPetTransfers, which discards the transfer counts just read and rebuilds them from
    /// server data in asynchronous calls.
    /// </summary>
    public void FromNetwork(Account account)
    {
        Debug.Log("[ACCOUNT] FromNetwork : " + account.Uid);
        
        // Reset empties the dictionaries, so the Add calls below do not collide with keys from a
        // previous account.
        Reset();
        
        Uid = account.Uid;
        Name = account.Name;
        Gold = account.Gold ?? 0;
        Gems = account.Gems ?? 0;
        Tokens = account.Tokens ?? 0;
        // A missing garden defaults to one slot, not zero.
        GardenSlots = account.Garden?.Slots ?? 1;
        Creeps = account.Visit?.Creeps ?? 0;
        // DateTime.Parse follows the current culture and throws on text it cannot read; now is
        // used only when the value is absent.
        CreepsDate = account.Visit != null && !string.IsNullOrEmpty(account.Visit.CreepsDate) ? DateTime.Parse(account.Visit.CreepsDate) : DateTime.Now;
        CreationDate = string.IsNullOrEmpty(account.CreationDate) ? DateTime.Now : DateTime.Parse(account.CreationDate);
        SaveDate = string.IsNullOrEmpty(account.SaveDate) ? DateTime.Now : DateTime.Parse(account.SaveDate);
        // Each Games key is the mini-game id as text, parsed back with int.Parse. Missing level or
        // score become 0, and missing milestone dates become now.
        MiniGameSaves = account.Games.ToList().ConvertAll(a =>
        {
            Game game = a.Value;
            return new MiniGameSave(int.Parse(a.Key))
            {
                Level = game.Level ?? 0,
                BestScore = game.BestScore ?? 0,
                CurrentAchievements = game.Missions.ConvertAll(i => i ?? 0),
                Level5Date = string.IsNullOrEmpty(game.Level5Date) ? DateTime.Now : DateTime.Parse(game.Level5Date),
                Level10Date = string.IsNullOrEmpty(game.Level10Date) ? DateTime.Now : DateTime.Parse(game.Level10Date)
            };
        });
        // A null tutorial id becomes 0 rather than being dropped.
        Tutorials = (account.Tutorials ?? new List<int?>()).ConvertAll(a => a ?? 0);
        // An id with no AchievementData keeps its key with a null value in the dictionary passed
        // to SetAchievementList.
        AchievementManager.Instance.SetAchievementList((account.Achievements ?? new Dictionary<string, int?>()).ToDictionary(
            k => int.Parse(k.Key),
            a =>
            {
                AchievementData baseData = AchievementManager.Instance.GetAchievementData(int.Parse(a.Key));
                if (baseData == null) return null;
                return new Achievement(baseData) { Value = a.Value ?? 0 };
            }));

        // Keys are item ids as text; a missing quantity becomes 0. Initialize replaces whatever
        // Reset put in the inventory.
        var serializedItems = account.Inventory
            .Select(inventoryEntry => new Item.SerializedItem {ItemId = int.Parse(inventoryEntry.Key), Quantity = inventoryEntry.Value ?? 0})
            .ToList();

        Inventory.Instance.Initialize(serializedItems);
        
        (account.EvolutionCollection ?? new Dictionary<string, Collection>()).ToList().ForEach(p =>
        {
            // Missing type or age become 0, and missing game lists become empty.
            List<CollectionEvolutionEntry> evos = p.Value.Evolutions.ConvertAll(a => 
                new CollectionEvolutionEntry(){
                    Evolution = a.Type ?? 0, 
                    Age = a.Age ?? 0,
                    UnlockedGameIds = (a.Games ?? new List<long?>()).ConvertAll(b => b ?? 0)
                });
            // Add throws on a duplicate key; this is safe only because Reset cleared the map and
            // the source keys are unique.
            CollectionEvolutionEntries.Add(int.Parse(p.Key), evos);
        });
        
        (account.PetTransfers ?? new Dictionary<string, PetTransfer>()).ToList().ForEach(p =>
        {
            var petTypeTransfers = new Dictionary<int, TransferGameData>();
            (p.Value.PetTypeTransfers ?? new Dictionary<string, PetTypeTransfer>()).ToList().ForEach(p2 =>
            {
                var gameTransferCount = new Dictionary<long, int>();

                (p2.Value.GameTransferCount ?? new Dictionary<string, int?>()).ToList().ForEach(p3 =>
                {
                    // Game ids travel as text and come back as long keys; a null count becomes 0.
                    gameTransferCount.Add(long.Parse(p3.Key), p3.Value ?? 0);
                });

                // A missing MaxCount becomes 0. CheckTransferData then treats that evolution as
                // having no completed set.
                petTypeTransfers.Add(int.Parse(p2.Key),
                    new TransferGameData { GameCounts = gameTransferCount, MaxCount = p2.Value.MaxCount ?? 0 });
            });
            TransferSaveEntries.Add(int.Parse(p.Key), petTypeTransfers);
        });

        // Reset does not touch the beauty contest fields, so when the server sends none, the
        // values from before this call stay.
        if (account.BeautyContest != null)
        {
            BeautyContestSeason = account.BeautyContest.Season;
            BeautyContestVoteCount = account.BeautyContest.VoteCount ?? 0;
            // A missing start date becomes default(DateTime), not now as with the other dates.
            BeautyContestVoteStartDate = string.IsNullOrEmpty(account.BeautyContest.VoteStartDate) ? default(DateTime) : DateTime.Parse(account.BeautyContest.VoteStartDate);
            BeautyContestVoteBonusMask = account.BeautyContest.VoteBonusMask ?? 0;
        }

        // Starts the server requests that rebuild TransferSaveEntries; it returns before they
        // finish.
        CheckPetTransfers();
    }

    /// <summary>
    /// Mirrors FromNetwork for the protobuf save. Scalar fields cannot be null there, so they are
    /// copied directly. The caller supplies the inventory items separately. TransferSaveEntries is
    /// kept exactly as saved, because CheckPetTransfers is not called.
    /// </summary>
    public void FromLocal(PbLocalSave.Types.PbAccount pbAccount, List<Item.SerializedItem> serializedItems)
    {
        Debug.Log("[ACCOUNT] FromLocal : " + pbAccount.Uid);
        
        Reset();

        Uid = pbAccount.Uid;
        Name = pbAccount.Name;
        CreationDate = string.IsNullOrEmpty(pbAccount.CreationDate) ? DateTime.Now : DateTime.Parse(pbAccount.CreationDate);
        SaveDate = string.IsNullOrEmpty(pbAccount.SaveDate) ? DateTime.Now : DateTime.Parse(pbAccount.SaveDate);
        Gold = pbAccount.Gold;
        Gems = pbAccount.Gems;
        Tokens = pbAccount.Tokens;
        GardenSlots = pbAccount.Garden?.Slots ?? 1;
        Creeps = pbAccount.Visit?.Creeps ?? 0;
        CreepsDate = pbAccount.Visit != null && !string.IsNullOrEmpty(pbAccount.Visit.CreepsDate) ? DateTime.Parse(pbAccount.Visit.CreepsDate) : DateTime.Now;
        
        // Milestone dates left empty in the save become now, as in FromNetwork.
        MiniGameSaves = pbAccount.MiniGameSaves.ToList().ConvertAll(
            i => new MiniGameSave(i.Id)
            {
                Level = i.Level,
                BestScore = i.BestScore,
                CurrentAchievements = i.Achievements.ToList(),
                Level5Date = string.IsNullOrEmpty(i.Level5Date) ? DateTime.Now : DateTime.Parse(i.Level5Date),
                Level10Date = string.IsNullOrEmpty(i.Level10Date) ? DateTime.Now : DateTime.Parse(i.Level10Date)
            });
        Tutorials = pbAccount.Tutorials.ToList();

        // As in FromNetwork, ids unknown to AchievementManager map to null values.
        AchievementManager.Instance.SetAchievementList(pbAccount.Achievements.ToDictionary(
            k => k.Id,
            a =>
            {
                AchievementData baseData = AchievementManager.Instance.GetAchievementData(a.Id);
                return baseData == null ? null : new Achievement(baseData) { Value = a.Value };
            }));
        Inventory.Instance.Initialize(serializedItems);

        // Replaces the dictionary object that Reset cleared instead of adding to it.
        CollectionEvolutionEntries = pbAccount.EvolutionSaves.ToDictionary(
            p => p.Key,
            p => p.Value.Saves.ToList().ConvertAll(a => 
                new CollectionEvolutionEntry(){ 
                    Age = a.Age, 
                    Evolution = a.Type, 
                    UnlockedGameIds = a.Games != null ? a.Games.ToList() : new List<long>()
                }));
        // Rebuilt as new nested dictionaries, so later changes to TransferSaveEntries do not touch
        // the protobuf message.
        TransferSaveEntries = pbAccount.TransferSaves.ToDictionary(p => p.Key, p=>
        {
            return p.Value.Games.ToDictionary(p2 => p2.Key, p2 =>
            {
                return new TransferGameData
                {
                    GameCounts = p2.Value.GamesCount.ToDictionary(p3 => p3.Key, p3 => p3.Value),
                    MaxCount = p2.Value.MaxCount
                };
            });
        });

        // Unlike FromNetwork, these four fields are always overwritten.
        BeautyContestSeason = pbAccount.BeautyContestSeason;
        BeautyContestVoteCount = pbAccount.BeautyContestVoteCount;
        // Empty start text becomes default(DateTime), the same value that ToLocal writes back out
        // in round-trip format.
        BeautyContestVoteStartDate = string.IsNullOrEmpty(pbAccount.BeautyContestVoteStartDate) ? default(DateTime) : DateTime.Parse(pbAccount.BeautyContestVoteStartDate);
        BeautyContestVoteBonusMask = pbAccount.BeautyContestVoteBonusMask;
    }

    /// <summary>
    /// Builds the protobuf save. Name, Uid and BeautyContestSeason are replaced by an empty string
    /// when null, because protobuf string setters throw on null. Dates use the same round-trip
    /// pattern as ToNetwork.
    /// </summary>
    public PbLocalSave.Types.PbAccount ToLocal()
    {
        var save = new PbLocalSave.Types.PbAccount
        {
            Name = Name ?? String.Empty,
            Uid = Uid ?? String.Empty,
            CreationDate = CreationDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            SaveDate = SaveDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            Gold = Gold,
            Gems = Gems,
            Tokens = Tokens,
            Garden = new PbLocalSave.Types.PbAccount.Types.Garden
            {
                Slots = GardenSlots
            },
            Visit = new PbLocalSave.Types.PbAccount.Types.Visit
            {
                Creeps = Creeps, CreepsDate = CreepsDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz")
            },
            BeautyContestSeason = BeautyContestSeason ?? String.Empty,
            BeautyContestVoteCount = BeautyContestVoteCount,
            BeautyContestVoteStartDate = BeautyContestVoteStartDate.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            BeautyContestVoteBonusMask = BeautyContestVoteBonusMask
        };
        // Repeated fields have no setter, so lists are copied in with Add over the converted
        // sequence.
        save.MiniGameSaves.Add(MiniGameSaves.ConvertAll(s => new PbLocalSave.Types.PbAccount.Types.MiniGameSave
        {
            Id = s.Id,
            Level = s.Level,
            BestScore = s.BestScore,
            Achievements = { s.CurrentAchievements },
            Level5Date = s.Level5Date.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz"),
            Level10Date = s.Level10Date.ToString("yyyy-MM-ddTHH:mm:ss.fffffffzzz")
        }));
        // Items come from Inventory.Instance, which is why FromLocal needs them passed in
        // separately.
        save.Items.Add(Inventory.Instance.ToLocal());
        save.Tutorials.Add(Tutorials);
        // Same filter as ToNetwork: only achievements with a nonzero Value, storing SavedValue.
        save.Achievements.Add(AchievementManager.Instance.GetAchievementList().Where((ach, idx) => ach.Value != 0)
            .Select(a => new PbLocalSave.Types.PbAccount.Types.Achievement {Id = a.Id, Value = a.SavedValue}));
        // One EvolutionSaveList per breed key, each holding that breed's entries in list order.
        CollectionEvolutionEntries.ToList().ForEach(p =>
        {
            var col = new PbLocalSave.Types.PbAccount.Types.EvolutionSaveList();
            col.Saves.Add(p.Value.ConvertAll(a => 
            {
                var eveSave = new PbLocalSave.Types.PbAccount.Types.EvolutionSave()
                {
                    Age = a.Age, 
                    Type = a.Evolution
                };
                // Games is a repeated field, so ids are added after construction rather than in
                // the initializer.
                eveSave.Games.Add(a.UnlockedGameIds);
                return eveSave;
            }));
            save.EvolutionSaves.Add(p.Key, col);
        });
        
        TransferSaveEntries.ToList().ForEach(p =>
        {
            var transferSaveList = new PbLocalSave.Types.PbAccount.Types.TransferSaveList();
            
            p.Value.ToList().ForEach(p2 =>
            {
                var saveGame = new PbLocalSave.Types.PbAccount.Types.TransferSave();
                foreach (KeyValuePair<long, int> gameCount in p2.Value.GameCounts)
                {
                    saveGame.GamesCount.Add(gameCount.Key, gameCount.Value);
                }

                transferSaveList.Games.Add(p2.Key, saveGame);
                // Setting MaxCount after the message has been added to the map still takes effect,
                // because the map holds that same message object.
                saveGame.MaxCount = p2.Value.MaxCount;
            });
            
            save.TransferSaves.Add(p.Key, transferSaveList);
        });

        return save;
    }

    /// <summary>
    /// True as soon as any breed and evolution entry has at least one game count; an empty map
    /// returns false.
    /// </summary>
    private bool HasOneTransferData()
    {
        foreach (KeyValuePair<int, Dictionary<int, TransferGameData>> p in TransferSaveEntries)
        {
            foreach (KeyValuePair<int, TransferGameData> pairTypeTransferDatas in p.Value)
            {
                if (pairTypeTransferDatas.Value.GameCounts.Count > 0) return true;
            }
        }
        
        return false;
    }

    /// <summary>
    /// Rebuilds transfer data from the server in two nested calls: game actions first, then garden
    /// pets. The map is cleared at once, so it stays empty until both calls succeed. If either call
    /// fails, GetListError shows a message box and nothing is rebuilt. The account is saved at the
    /// end only when the pet list is not empty.
    /// </summary>
    public void CheckPetTransfers()
    {
        TransferSaveEntries.Clear(); // Create transfer datas with pets gardened in back office
        DofusPetsApi.Instance.GameActionList().OnSuccess(actions =>
        {
            DofusPetsApi.Instance.GardenList().OnSuccess(pets =>
                {
                    // Returning here skips SaveAccount, so the cleared map is not written by this
                    // call.
                    if (EnumerableExtension.IsEmpty(pets))
                        return;

                    pets.ForEach(p =>
                    {
                        // A missing breed or evolution type becomes 0 and is counted under that
                        // key.
                        var breedId = p.Creation.Breed ?? 0;
                        var evolutionId = p.Evolution.Type ?? 0;

                        // Every gardened pet counts as an age-4 collection entry for its breed.
                        var collectionEntry = new CollectionEvolutionEntry
                        {
                            Age = 4,
                            Evolution = evolutionId,
                        };

                        if (CollectionEvolutionEntries.ContainsKey(breedId))
                        {
                            var list = CollectionEvolutionEntries[breedId];
                            if (list.Contains(collectionEntry) == false) // Not already added by recompute in backoffice
                                list.Add(collectionEntry);

                            // Once six age-4 entries exist for the breed, the -1 marker is added,
                            // at most once by the Contains check.
                            var instances = list.Where(i => i.Age == 4).ToList();
                            if (instances.Count == 6)
                            {
                                CollectionEvolutionEntry transferFilleulEntry = new CollectionEvolutionEntry
                                {
                                    Age = 4,
                                    Evolution = -1,
                                };

                                if (list.Contains(transferFilleulEntry) == false) // Not already added by recompute in backoffice
                                    list.Add(transferFilleulEntry);
                            }
                        }
                        else
                        {
                            // A breed seen for the first time gets a list holding only this entry,
                            // and the six-entry check is not run for it.
                            CollectionEvolutionEntries.Add(breedId, new List<CollectionEvolutionEntry>
                            {
                                collectionEntry
                            });
                        }

                        if (TransferSaveEntries.ContainsKey(breedId) == false)
                        {
                            TransferSaveEntries.Add(breedId, new Dictionary<int, TransferGameData>());
                        }

                        // First pet of this breed and evolution: each game starts at 1 minus the
                        // server actions already recorded for it. For example, one game-3 action
                        // gives game 3 a count of 0 and the others 1.
                        if (TransferSaveEntries[breedId].ContainsKey(evolutionId) == false)
                        {
                            var game1Count = CountPetGameActions(actions, breedId, evolutionId, 1);
                            var game3Count = CountPetGameActions(actions, breedId, evolutionId, 3);
                            var game17Count = CountPetGameActions(actions, breedId, evolutionId, 17);
                            var game18Count = CountPetGameActions(actions, breedId, evolutionId, 18);
                            var gamePairTransferDatas = new Dictionary<long, int>
                            {
                                {1, -game1Count+1},
                                {3, -game3Count+1},
                                {17, -game17Count+1},
                                {18, -game18Count+1}
                            };
                            
                            TransferSaveEntries[breedId].Add(evolutionId, new TransferGameData(){GameCounts = gamePairTransferDatas, MaxCount = 1});
                        }
                        else
                        {
                            // Each further pet of the same breed and evolution raises every game
                            // count and MaxCount by one.
                            TransferGameData transferGameData = TransferSaveEntries[breedId][evolutionId];

                            foreach (long gameId in transferGameData.GameCounts.Keys.ToList())
                            {
                                transferGameData.GameCounts[gameId]++;
                                Debug.LogError("TRANSFER ADDING ENTRY : " + breedId + " / " + evolutionId + " new count = " + transferGameData.GameCounts[gameId]);
                            }
                            
                            transferGameData.MaxCount++;
                        }
                    });
                    
                    // After all pets are counted, only breeds with exactly six evolution entries
                    // get a -1 entry.
                    foreach (KeyValuePair<int, Dictionary<int, TransferGameData>> p in TransferSaveEntries)
                    {
                        Dictionary<int, TransferGameData> petEvolutionsTransferDatas = p.Value;

                        if (petEvolutionsTransferDatas.Count != 6) continue;
                        
                        // Find min count for growing pets
                        var minCount = int.MaxValue;
                        // The smallest MaxCount is the number of complete sets; for example,
                        // MaxCounts 2,1,3,1,1,1 give 1.
                        foreach (KeyValuePair<int, TransferGameData> p2 in petEvolutionsTransferDatas)
                        {
                            TransferGameData transferGameData = p2.Value;
                            if (transferGameData.MaxCount < minCount) minCount = transferGameData.MaxCount;
                        }

                        int breedId = p.Key;
                        var game1Count = CountPetGameActions(actions, breedId, -1, 1);
                        var game3Count = CountPetGameActions(actions, breedId, -1, 3);
                        var game17Count = CountPetGameActions(actions, breedId, -1, 17);
                        var game18Count = CountPetGameActions(actions, breedId, -1, 18);
                        // Each count is minCount minus the actions recorded with type -1. With
                        // minCount 1 and two game-1 actions, game 1 gets -1.
                        var gamePairTransferDatas = new Dictionary<long, int>
                        {
                            {1, -game1Count+minCount},
                            {3, -game3Count+minCount},
                            {17, -game17Count+minCount},
                            {18, -game18Count+minCount}
                        };
                        petEvolutionsTransferDatas.Add(-1, new TransferGameData(){GameCounts = gamePairTransferDatas, MaxCount = minCount});
                    }
                    
                    // Persists the rebuilt transfer data and collection entries.
                    SaveManager.Instance.SaveAccount();
                }).
                OnError(GetListError).Call();
        }).OnError(GetListError).Call();
    }

    /// <summary>
    /// Linear count of the actions matching game, evolution type and breed together; null fields
    /// compare as 0. It scans the whole list on each of its four calls per new entry.
    /// </summary>
    private int CountPetGameActions(List<PetGameAction> gameActions, int breedId, int evolutionType, long gameId)
    {
        var result = 0;
        foreach (var action in gameActions)
        {
            var currentGameId = action.Game ?? 0;
            var currentType = action.Type ?? 0;
            var currentBreedId = action.Breed ?? 0;
                
            if (currentGameId == gameId && currentType == evolutionType && currentBreedId == breedId)
                result++;
        }

        return result;
    }

    /// <summary>
    /// Returns true when there is no entry for the breed or evolution. Otherwise it returns true
    /// only when this game's count equals the lowest count among the entry's games. For example,
    /// with counts {1:2, 3:1, 17:1, 18:2}, game 3 gives true and game 1 gives false.
    /// </summary>
    public bool MustPayTransfer(CollectionRoot.TransferData currentTransferData)
    {
        int breedId = currentTransferData.BreedId;
        int evolutionType = currentTransferData.EvolutionTypeId;
        long gameId = currentTransferData.GameId;
        
        if (TransferSaveEntries.ContainsKey(breedId) == false) return true;

        Dictionary<int, TransferGameData> petTypeTransfers = TransferSaveEntries[breedId];

        if (petTypeTransfers.ContainsKey(evolutionType) == false) return true;

        TransferGameData transferGameData = petTypeTransfers[evolutionType];

        // Must be <= to min
        int min = int.MaxValue;

        foreach (long gameIdCount in transferGameData.GameCounts.Keys)
        {
            int count = transferGameData.GameCounts[gameIdCount];
            if (count < min) min = count;
        }

        // A GameId missing from GameCounts makes this indexer throw KeyNotFoundException.
        return transferGameData.GameCounts[gameId] <= min;
    }
    
    /// <summary>
    /// Shared by both requests in CheckPetTransfers; it logs the error code and shows the
    /// translated message with the code appended.
    /// </summary>
    private static void GetListError(ApiException e)
    {
        Debug.LogWarning("Unable to retrieve garden pets : " + e.ErrorCode);
        UiMessageBoxController errorBox = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
        errorBox.Message.text = TranslationBase.Instance.GetTranslationFor("GardenPetsLoadError") + " (" + e.ErrorCode + ")";
        errorBox.SetDefaultButton(UiMessageBoxController.Color.Red, TranslationBase.Instance.GetTranslationFor("OK"));
        errorBox.ScrollIn();
    }

    /// <summary>
    /// Hands each save to its MiniGameView and drops saves whose id has no view.
    /// </summary>
    public void LoadMiniGames()
    {
        List<MiniGameSave> savesToRemove = new List<MiniGameSave>();
        foreach (MiniGameSave save in MiniGameSaves)
        {
            MiniGameView mini = MiniGameLibrary.Instance.GetMiniGameView(save.Id);

            if (mini == null)
                savesToRemove.Add(save);
            else
                mini.Save = save;
        }

        // Removal runs as a second pass, because removing from MiniGameSaves inside the first
        // foreach would throw InvalidOperationException.
        foreach (MiniGameSave save in savesToRemove)
        {
            MiniGameSaves.Remove(save);
        }
    }

    public void InitVisitCreeps()
    {
        // Check if Creeps from Visit should be reset
        if (CreepsDate.Date == DateTime.Now.Date) return;
        // The reset happens on any date mismatch, including a CreepsDate later than today.
        Creeps = 0;
        CreepsDate = DateTime.Now;
    }

    public void SaveMiniGames()
    {
        // Replaces the list with whatever the library returns rather than merging into it.
        MiniGameSaves = MiniGameLibrary.Instance.GetMiniGameSaves();
    }

    /// <summary>
    /// Clears progress before a load. Uid, Name, the dates, Creeps, GardenSlots and the beauty
    /// contest fields are left as they were. The achievement object is deactivated and not
    /// reactivated here. The currency setters fire their update events with 0.
    /// </summary>
    public void Reset()
    {
        AchievementManager.Instance.gameObject.SetActive(false);
        Gold = 0;
        Gems = 0;
        Tokens = 0;
        Inventory.Instance.Initialize(new List<Item.SerializedItem>());
        Tutos.DisplayTutoLocks = 0;
        Tutorials.Clear();
        MiniGameSaves.Clear();
        // The library is initialized before SaveMiniGames, so MiniGameSaves becomes the saves of
        // the freshly initialized library.
        MiniGameLibrary.Instance.Initialize();
        SaveMiniGames();
        AchievementManager.Instance.Initialize();
        CollectionEvolutionEntries.Clear();
        AchievementManager.Instance.Clear();
        TransferSaveEntries.Clear();
    }

    /// <summary>
    /// Records the (age, evolution) pair for the pet type and updates the transfer counts. If no -1
    /// marker exists yet, it then appends one once every EvolutionType except None has an age-4
    /// entry.
    /// </summary>
    public void UnlockEvolution(int petType, int petDataAge, int petDataEvolutionTypeId)
    {
        if (CollectionEvolutionEntries.ContainsKey(petType) == false)
        {
            CollectionEvolutionEntries.Add(petType, new List<CollectionEvolutionEntry>());
        }

        List<CollectionEvolutionEntry> collectionEntries = CollectionEvolutionEntries[petType];
        var collectionEntry = new CollectionEvolutionEntry
        {
            Age = petDataAge,
            Evolution = petDataEvolutionTypeId,
        };

        if (collectionEntries.Contains(collectionEntry) == false)
        {
            collectionEntries.Add(collectionEntry);
        }

        // Runs before the marker check, so the transfer counts still change when the marker is
        // already present.
        CheckTransferData(petType, petDataAge, petDataEvolutionTypeId);

        if (collectionEntries.Exists(e => e.Evolution == -1))
            return; // Means data set by backoffice
        
        var evoTypes = Enum.GetValues(typeof(EvolutionType)).Cast<EvolutionType>().Where(t => t != EvolutionType.None).ToList();

        // TrueForAll over the evolution types: a single type without an age-4 entry keeps the
        // marker from being added.
        var computedAgingEvolution = evoTypes.TrueForAll(t => collectionEntries.Exists(e => e.Evolution == (int)t && e.Age == 4));

        if (computedAgingEvolution)
        {
            collectionEntries.Add(new CollectionEvolutionEntry
            {
                Age = 4,
                Evolution = -1, // -1 = All gardened evolutions are unlocked !
            });
        }
    }

    /// <summary>
    /// Only age-4 unlocks count. A new evolution starts with every game at 1 and MaxCount 1, and a
    /// repeated one raises them all by one. The -1 entry then follows the number of complete sets,
    /// the smallest MaxCount. While not every evolution type has an entry, the -1 entry is removed.
    /// </summary>
    private void CheckTransferData(int petType, int petDataAge, int petDataEvolutionTypeId)
    {
        // Increment transfer data count if aging
        if (petDataAge != 4) return;

        if (TransferSaveEntries.ContainsKey(petType) == false)
        {
            TransferSaveEntries.Add(petType, new Dictionary<int, TransferGameData>());
        }

        if (TransferSaveEntries[petType].ContainsKey(petDataEvolutionTypeId) == false)
        {
            var gameCounts = new Dictionary<long, int>
            {
                {1, 1},
                {3, 1},
                {17, 1},
                {18, 1}
            };
            
            TransferSaveEntries[petType].Add(petDataEvolutionTypeId, new TransferGameData(){GameCounts = gameCounts, MaxCount = 1});
        }
        else
        {
            TransferGameData transferGameData = TransferSaveEntries[petType][petDataEvolutionTypeId];
            transferGameData.MaxCount++;
            
            foreach (long gameId in transferGameData.GameCounts.Keys.ToList())
            {
                transferGameData.GameCounts[gameId]++;
            }
        }
        
        // Also check if has all evolutions, then check if need to increment filleul data
        int uniquePetCounts = TransferSaveEntries[petType].Keys.Count(p=>p!=-1);
        // Counts the EvolutionType values other than None, the same set UnlockEvolution checks.
        int uniqueEvoCounts = Enum.GetValues(typeof(EvolutionType)).Cast<EvolutionType>().Count(p=>p!=EvolutionType.None);
        
        if (uniquePetCounts != uniqueEvoCounts)
        {
            TransferSaveEntries[petType].Remove(-1); // Reset, all evos should be computed on last evo, no any possible bugs
            return;
        }

        // The -1 key is excluded so the completed-set entry does not feed its own minimum.
        int minCount = TransferSaveEntries[petType].Where(p => p.Key != -1).Select(p => p.Value.MaxCount).Min();
        
        // An evolution with MaxCount 0 (possible only from loaded data) leaves the -1 entry
        // untouched.
        if (minCount == 0) return;

        if (TransferSaveEntries[petType].ContainsKey(-1) == false)
        {
            var gameCounts = new Dictionary<long, int>
            {
                {1, 1},
                {3, 1},
                {17, 1},
                {18, 1}
            };
            
            // A newly created -1 entry starts at 1 for each game, whatever minCount is.
            TransferSaveEntries[petType].Add(-1, new TransferGameData(){MaxCount = 1, GameCounts = gameCounts});
        }
        else
        {
            var transferGameData = TransferSaveEntries[petType][-1];
            // Shifts the existing entry by the new sets. For example, MaxCount 1 and minCount 2
            // give diff 1, so each game count rises by one and MaxCount becomes 2.
            var diff = minCount - transferGameData.MaxCount;
            if (diff == 0) return;

            transferGameData.MaxCount = minCount;
            foreach (var gameId in transferGameData.GameCounts.Keys.ToList())
            {
                transferGameData.GameCounts[gameId] += diff;
            }
        }
    }

    /// <summary>
    /// True when any breed has an entry whose age equals AgeType.GARDEN.
    /// </summary>
    public bool HasOnePetFinished()
    {
        return HasOnePetWithAgeInCollection(AgeType.GARDEN);
    }

    /// <summary>
    /// Linear scan over every breed and entry, -1 markers included; an empty collection returns
    /// false.
    /// </summary>
    public bool HasOnePetWithAgeInCollection(AgeType age)
    {
        foreach (var entry in CollectionEvolutionEntries)
        {
            List<CollectionEvolutionEntry> evolutionsList = entry.Value;
            foreach (CollectionEvolutionEntry e in evolutionsList)
            {
                if (e.Age == (int) age) return true;
            }
        }

        return false;
    }
}
