/*
 * Keeps one MiniGameView per configured mini-game, keyed by Id, and survives scene loads as a
 * single instance. Callers reach each game's view, its save data and its achievements through it,
 * and can draw a random game that is not disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MiniGameLibrary : MonoBehaviour
{
	public MiniGameList MiniGameList;

	public static MiniGameLibrary Instance;

    private readonly Dictionary<int, MiniGameView> _miniGameViews = new Dictionary<int, MiniGameView>();

	public AchievementView AchievementPrefab;

	public Sprite[] Textures;

	private void Awake()
	{
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		Initialize();
	}

	public void Initialize()
	{
        _miniGameViews.Clear();

		foreach (MiniGame mg in MiniGameList.MiniGameInfosList)
		{
		    // Dictionary.Add throws if two entries share an Id.
		    _miniGameViews.Add(mg.Id, new MiniGameView(mg));
		}

        Debug.Log("MiniGame library init");
	}

    public void InitAchievements()
    {
        foreach (var achievementContainer in _miniGameViews.Values)
		{
            achievementContainer.InitAchievements();
		}
    }

    public MiniGameView GetMiniGameView(int gameId)
    {
        // Returns null for an unknown id.
        return _miniGameViews.ContainsKey(gameId)? _miniGameViews[gameId] : null;
    }

    public List<MiniGameSave> GetMiniGameSaves()
    {
        return _miniGameViews.Values.ToList().ConvertAll(input => input.Save);
    }

    public int GetMiniGameCount()
    {
        return _miniGameViews.Count;
    }

    public void ForEachMiniGame(Action<MiniGameView> action)
    {
        _miniGameViews.Values.ToList().ForEach(action);
    }

    public int GetRandomMiniGameId()
    {
        var i = Random.Range(0, _miniGameViews.Count);
        // Draws a key in 0..Count-1 and uses it directly as an Id. It redraws up to 1024 times
        // while that game is disabled, then returns the last draw.
        for (var count = 0; _miniGameViews[i].Disabled && count < 1024; i = Random.Range(0, _miniGameViews.Count), count++) {}
        return _miniGameViews[i].Id;
    }
}
