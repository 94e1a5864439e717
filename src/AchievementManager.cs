/*
 * Keeps one persistent registry of achievements. Definitions and their Achievement progress
 * objects are indexed by id, challenge definitions are grouped by a key derived from the id, and
 * only ids in the active list receive game events. Progress arrives through UpdateAchievementValue
 * or SetAchievementValue, which mark the state dirty and raise OnAchievementComplete when an
 * achievement reaches its goal. That event saves the account, queues a slide-in banner and reports
 * world achievements to analytics. Update also saves every 20 seconds, but only after a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class AchievementManager : MonoBehaviour {

    public AchievementsList AchievementsList;
    public AchievementView AchievementView;
    
    /// <summary>
    /// Initialize replaces these handlers, so the empty default only covers the time before it
    /// runs.
    /// </summary>
    private event Action<int> OnAchievementComplete = a => { };

    private readonly Dictionary<int, AchievementData> _achievementsData = new Dictionary<int, AchievementData>();
    private readonly Dictionary<int, List<AchievementData>> _achievementsDataByMiniGame = new Dictionary<int, List<AchievementData>>();
    private readonly Dictionary<int, Achievement> _achievements = new Dictionary<int, Achievement>();
    private readonly List<int> _activeAchievements = new List<int>();
    /// <summary>
    /// Values recorded by BuildAchievementValuesHistory, keyed by achievement id. The first
    /// recorded value stays until ClearHistory.
    /// </summary>
    private readonly Dictionary<int, int> _achievementValuesHistory = new Dictionary<int, int>();
    
    /// <summary>
    /// Queue of completed ids waiting for the banner. The head of the queue is the one on screen.
    /// </summary>
    private readonly List<int> _finishedAchievementToDisplay = new List<int>();

    public static AchievementManager Instance;

    private bool _dirty;
    private float _saveDuration;

    /// <summary>
    /// A second instance destroys itself before touching the view, so only the first one
    /// initializes.
    /// </summary>
    void Awake () {
        if (Instance != null) {
            Destroy (gameObject);
            return;
        }
        AchievementView.gameObject.SetActive (false);
        Instance = this;
        DontDestroyOnLoad (gameObject);
        
        Initialize();
    }

    public void Initialize()
    {
        foreach (var achievementData in AchievementsList.AchievementDatas)
        {
            AddAchievementData(achievementData);
        }

        MiniGameLibrary.Instance.InitAchievements();

        _activeAchievements.Clear();
        
        // Every world achievement is activated here. Other types join the active list only through
        // ActivateAchievement.
        GetAchievementDatasByType(AchievementType.WORLD).ForEach(a => ActivateAchievement(a.Id));
   
        Debug.Log ("Achievements library init");
        
        // Clearing first keeps a repeated Initialize from stacking duplicate handlers.
        OnAchievementComplete = null;
        OnAchievementComplete += a => UpdateSave();
        OnAchievementComplete += DisplayFeedback;
        OnAchievementComplete += SendWorldAchievementEvent;
        
        _saveDuration = 20;
    }
    
    void Update()
    {
        // Counts down 20 seconds of frame time, then resets and calls UpdateSave, which does
        // nothing unless _dirty is set.
        _saveDuration -= Time.deltaTime;
        if (_saveDuration > 0) return;
        _saveDuration = 20;
        UpdateSave();
    }

    private void DisplayFeedback(int achievementId)
    {
        _finishedAchievementToDisplay.Add(achievementId);
        // When a banner is already playing, the id just waits in the queue.
        // PlayAchievementFeedback picks it up when the current banner finishes.
        if (_finishedAchievementToDisplay.Count > 1) return;

        PlayAchievementFeedback(achievementId);
    }

    private void PlayAchievementFeedback(int achievementId)
    {
        AchievementView.gameObject.SetActive(true);
        AchievementView.Init(achievementId);

        var achievementDifficulty = GetAchievementData(achievementId).AchievementDifficulty;
        // The trigger name carries the difficulty's enum number. For example, a difficulty with
        // value 2 fires "open2".
        AchievementView.GetComponent<Animator>().SetTrigger("open" + (int) achievementDifficulty);

        // Slides the view to local y -125 in 0.2 s, holds 2.5 s, then slides back to 0 in 0.2 s.
        // Then the finished id leaves the queue and the next one plays; if none is left, the view
        // is hidden.
        DOTween.Sequence()
            .Append(AchievementView.transform.DOLocalMoveY(-125, .2f))
            .Append(AchievementView.transform.DOLocalMoveY(0, .2f).SetDelay(2.5f))
            .Play()
            .OnComplete(() =>
            {
                AchievementView.GetComponent<Animator>().SetTrigger("close");
                
                _finishedAchievementToDisplay.Remove(achievementId);
                if (_finishedAchievementToDisplay.Count > 0)
                {
                    PlayAchievementFeedback(_finishedAchievementToDisplay[0]);
                }
                else
                {
                    AchievementView.gameObject.SetActive(false);
                }
            });
    }

    void OnDestroy()
    {
        OnAchievementComplete = null;
    }

    private void UpdateSave()
    {
        if (!_dirty)
        {
            return;
        }
        SaveManager.Instance.SaveAccount();
        _dirty = false;
    }
    
    public List<Achievement> GetAchievementList()
    {
        return _achievements.Values.ToList();
    }
    
    public void SetAchievementList(Dictionary<int, Achievement> achievements)
    {
        // Loaded challenge achievements marked collected are set back to 0, so they count as
        // unfinished again. This changes the objects passed in.
        foreach (var pair in achievements)
        {
            var achievement = pair.Value;
            if (_achievements.ContainsKey(pair.Key))
            {
                if (GetAchievementData(pair.Key).AchievementType == AchievementType.CHALLENGE && achievement.Value == -1)
                {
                    achievement.Value = 0;
                }
            }
        }

        // Only ids already registered are replaced. Loaded entries with unknown ids are ignored,
        // and registered ids missing from the input keep their current object.
        foreach (var pair in achievements)
        {
            if (_achievements.ContainsKey(pair.Key))
            {
                _achievements[pair.Key] = pair.Value;
            }
        }
    }
    
    public void ResetAchievement(int achievementId)
    {
        if (!_achievements.ContainsKey(achievementId))
        {
            Debug.LogError("Can't reset unkown achievement id = " + achievementId);
            return;
        }

        _achievements[achievementId].Value = 0;
        _dirty = true;
    }
    
    public void SetAchievementValue(AchievementEvent achievementEvent, int value)
    {
        _activeAchievements.ForEach(i =>
        {
            var achievement = _achievements[i];
            var complete = achievement.IsComplete();
            var collected = achievement.IsCollected();
            // Finished achievements, other events and unchanged values are skipped. So the
            // completion event fires only on the call that first reaches MaxValue.
            if (collected || complete || achievementEvent != achievement.AchievementEvent || achievement.Value == value)
            {
                return;
            }
            achievement.Value = value;
            _dirty = true;

            if (achievement.IsComplete())
            {
                OnAchievementComplete(achievement.Id);
            }
        });
    }

    public void CollectAchievement(int achievementId)
    {
        if (!_achievements.ContainsKey(achievementId))
        {
            Debug.LogError("Trying to collect unkown achievement reward =" + achievementId);
            return;
        }
        
        var achievement = GetAchievement(achievementId);
        // -1 is the collected marker that IsCollected reads, and the mask setter accepts it too.
        // The account is saved at once instead of waiting for the timer.
        achievement.Value = -1;

        _dirty = true;
        
        UpdateSave();
    }

    public void UpdateAchievementValue(AchievementEvent achievementEvent, int value = 1)
    {
        _activeAchievements.ForEach(i =>
        {
            var achievement = _achievements[i];
            
            var complete = achievement.IsComplete();
            var collected = achievement.IsCollected();
            
            if (complete || collected || achievementEvent != achievement.AchievementEvent)
            {
                return;
            }
            // For mask achievements, value is a mini game id to flag, cast to byte. Other
            // achievements add value, capped by the Value setter. Example: with MaxValue 5 and
            // Value 4, adding 3 gives 5 and fires completion.
            if (achievement.IsMask)
            {
                achievement.AddToMaskValue((byte)value);
            }
            else
            {
                achievement.Value += value;
            }
            _dirty = true;

            if (achievement.IsComplete())
            {
                OnAchievementComplete(achievement.Id);
            }
        });
    }

    
    public AchievementData GetAchievementData(int achievementId)
    {
        if (!_achievementsData.ContainsKey(achievementId))
        {
            Debug.LogError("Trying to get unkown achievement =" + achievementId);
            return null;
        }
        return _achievementsData[achievementId];
    }
    
    public Achievement GetAchievement(int achievementId)
    {
        if (!_achievements.ContainsKey(achievementId))
        {
            Debug.LogError("Trying to get unkown achievement =" + achievementId);
            return null;
        }
        return _achievements[achievementId];
    }
    
    public List<AchievementData> GetCompletedWorldAchievement()
    {
        // Matches on exact equality with MaxValue, so collected achievements (-1) are left out.
        return GetAchievementDatasByType(AchievementType.WORLD).Where(a => a.MaxValue == GetAchievement(a.Id).Value).ToList();
    }
    
    public Achievement GetActiveAchievement(int achievementId)
    {
        if (!_activeAchievements.Contains(achievementId))
        {
            Debug.LogError("Trying to get unkown active achievement =" + achievementId);
            return null;
        }
        return _achievements[achievementId];
    }

    public bool Contains(int achievementId)
    {
        return _achievementsData.ContainsKey(achievementId);
    }
    
    public void AddAchievementData(AchievementData achievementData)
    {
        // A definition whose id is already known is ignored, keeping the first definition and its
        // progress object.
        if (_achievementsData.ContainsKey(achievementData.Id))
        {
            return;
        }
        if (achievementData.AchievementType == AchievementType.CHALLENGE)
        {
            // Groups challenges by Id/100 - 1; for example, ids 201 and 250 both go under key 1.
            // PickRandomAchievementForMiniGame reads this grouping.
            var index = achievementData.Id/100 - 1;
            if (!_achievementsDataByMiniGame.ContainsKey(index))
            {
                _achievementsDataByMiniGame.Add(index, new List<AchievementData>());
            }
            _achievementsDataByMiniGame[index].Add(achievementData);
        }
        _achievementsData.Add(achievementData.Id,achievementData);
        
        _achievements.Add(achievementData.Id,new Achievement(achievementData));
    }

    public List<AchievementData> GetAchievementDatasByType(AchievementType achievementType)
    {
        return _achievementsData.Values.Where(p => p.AchievementType == achievementType).ToList();
    }

    /// <summary>
    /// Returns 0 and logs an error when no value was recorded for the id.
    /// </summary>
    public int GetSavedAchievementValue(int achievementId)
    {
        if (_achievementValuesHistory.ContainsKey(achievementId))
        {
            return _achievementValuesHistory[achievementId];
        }
        Debug.LogError("Trying to get unkown achievement save miniGameId=" + achievementId);
        return 0;
    }
    
    public void BuildAchievementValuesHistory(List<int> concernedAchievements)
    {
        // Works on a copy of the active list and records only active ids that also appear in
        // concernedAchievements. An id already in the history keeps its earlier value.
        _activeAchievements
            .ToList()
            .FindAll(concernedAchievements.Contains)
            .ForEach(i =>
            {
                var achievement = _achievements[i];
                
                if (_achievementValuesHistory.ContainsKey(achievement.Id))
                {
                    return;
                }
                _achievementValuesHistory.Add(achievement.Id, achievement.Value);
                
            }
            );
    }
    
    public void ClearHistory()
    {
        _achievementValuesHistory.Clear();
    }

    public void ActivateAchievement(int achievementId)
    {
        if (!_achievementsData.ContainsKey(achievementId))
        {
            Debug.LogError("Trying to set activate to unkown achievement miniGameId=" + achievementId);
            return;
        }
        // A second activation is refused with an error, so an id appears at most once in the
        // active list.
        if (_activeAchievements.Contains(achievementId))
        {
            Debug.LogError("Trying to to activate already activated achievement miniGameId=" + achievementId);
            return;
        }
        _activeAchievements.Add(achievementId);
    }

    public bool HasActiveAchievements()
    {
        return _activeAchievements.IsNotEmpty();
    }

    public void DisactivateAchievement(int achievementId)
    {
        if (!_achievementsData.ContainsKey(achievementId))
        {
            Debug.LogError("Trying to disactivate to unkown achievement miniGameId=" + achievementId);
            return;
        }
        var achievementData = _achievementsData[achievementId];
        if (!_activeAchievements.Contains(achievementData.Id))
        {
            Debug.LogError("Trying to to disactivate already disactivated achievement miniGameId=" + achievementId);
            return;
        }
        _activeAchievements.Remove(achievementData.Id);
    }

    /// <summary>
    /// Maps the reward amount to an index: 100 gives 0, 50 gives 1, and any other amount gives 2.
    /// RewardValue boxes an int, so this cast unboxes it.
    /// </summary>
    public int GetAchievementIndex(Achievement achievement)
    {
        var rewardValue = (int) achievement.RewardValue;

        return rewardValue == 100 ? 0 : (rewardValue == 50 ? 1 : 2);
    }

    public int PickRandomAchievementForMiniGame(int miniGameId)
    {
        // miniGameId is used as the grouping key built in AddAchievementData. Random.Range with
        // int bounds excludes the upper bound, so any entry of the list can be picked.
        var availableAchievement = _achievementsDataByMiniGame[miniGameId];
        return availableAchievement[Random.Range(0, availableAchievement.Count)].Id;
    }
    
    private void SendWorldAchievementEvent(int achievementId)
    {
        var achievementData = GetAchievementData(achievementId);
        if (achievementData == null)
        {
            Debug.LogError("Unkown achievement id = " + achievementId);
            return;
        }
        if (achievementData.AchievementType != AchievementType.WORLD)
        {
            return;
        }
        var rewardType = achievementData.RewardType;
        // The reward amount goes only into the field matching RewardType; the other three fields
        // stay 0.
        DataAnalyzeManager.Instance.Send(new AccountAchievement()
        {
            AchievementId = achievementId,
            ArticleId = rewardType == AchievementRewardType.ITEM ? achievementData.RewardValue : 0,
            GemsQuantity = rewardType == AchievementRewardType.GEMS ? achievementData.RewardValue : 0,
            KamasQuantity = rewardType == AchievementRewardType.KAMA ? achievementData.RewardValue : 0,
            TokenQuantity = rewardType == AchievementRewardType.TOKEN ? achievementData.RewardValue : 0
        });
    }

    public void Clear()
    {
        // Resets every known achievement to 0 through ResetAchievement, which marks the state
        // dirty. Nothing is saved here.
        GetAchievementList().ForEach(a => ResetAchievement(a.Id));
    }
}
