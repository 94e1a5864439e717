/*
 * Keeps the current beauty contest season fetched from the server and maps elo ratings to leagues
 * and sub-leagues by splitting the season's elo span into five equal bands. The shared Instance
 * holds the cached season. CurrentSeason must succeed first: until then the elo methods log and
 * return NONE or 0, and GetOwnCandidateInfo returns without sending a request.
 */
using System;
using System.Collections.Generic;
using Com.Pelnerix.Dofuspets.Swagger.Model;
using UnityEngine;

public class BeautyContestManager
{
    public static readonly BeautyContestManager Instance = new BeautyContestManager();

    private Season _currentSeason;

    public BeautyContestLeague GetLeagueFromElo(int elo)
    {
        if (_currentSeason == null)
        {
            Debug.Log("[BeautyContest] No CurrentSeason set !!!");
            return BeautyContestLeague.NONE;
        }
        
        // The elo is divided by the band width without subtracting EloMin. Example: EloMin 0 and
        // EloMax 1000 give a band of 200, so elo 450 gives 450 / 200 = 2 and league 3.
        int? eloDiff = _currentSeason.EloMax - _currentSeason.EloMin;
        int? eloParSubLge = eloDiff / 5;
        int? league = elo / eloParSubLge;

        return (BeautyContestLeague) (league + 1);
    }

    public int GetSubLeagueFromElo(int elo)
    {
        if (_currentSeason == null)
        {
            Debug.Log("[BeautyContest] No CurrentSeason set !!!");
            return 0;
        }
        
        // Sub-leagues count down within a league. With the same bands, elo 450 is league 3, whose
        // lower edge is GetEloMaxFromLeague(2) = 400 and upper edge 600. That makes eloEcart 40,
        // so the result is 5 - 50 / 40 = 4; elo 590 would give 1.
        BeautyContestLeague l = GetLeagueFromElo(elo);
        BeautyContestLeague subLeague = (BeautyContestLeague) ((int) l - 1);
        int eloMaxSubLeague = GetEloMaxFromLeague(subLeague);
        int eloEcart = (GetEloMaxFromLeague(l) - eloMaxSubLeague) / 5;

        return 5 - (elo - eloMaxSubLeague) / eloEcart;
    }

    public int GetEloMaxFromLeague(BeautyContestLeague league)
    {
        if (_currentSeason == null)
        {
            Debug.Log("[BeautyContest] No CurrentSeason set !!!");
            return 0;
        }
        
        // Missing bounds count as 0. The result is the upper edge of a league: league 3 with a
        // band of 200 gives 600.
        int eloDiff = _currentSeason.EloMax.GetValueOrDefault() - _currentSeason.EloMin.GetValueOrDefault();
        int eloParSubLge = eloDiff / 5;
        return (int)league * eloParSubLge;
    }

    public void CurrentSeason(Action<Season> callback, Action errorCallBack)
    {
        Debug.Log("[BeautyContest] CurrentSeason");
        // A cached season is passed at once, without asking the server again.
        if (_currentSeason != null && callback != null)
        {
            callback(_currentSeason);
            return;
        }
        
        // Reached on the first call or whenever callback is null; a success replaces the cached
        // season that every other method reads.
        DofusPetsApi.Instance.BeautyContestCurrentSeason()
            .OnSuccess(result =>
            {
                _currentSeason = result;
                if (callback != null) 
                    callback(result);
            })
            .OnError(e =>
            {
                Debug.LogWarning("Unable to load BeautyContestCandidate : " + e.ErrorCode + " > " + e.ErrorContent);
                if (errorCallBack != null) errorCallBack();
            })
            .Call();
    }

    public void GetOwnCandidateInfo(Action<BeautyContestCandidate> callback = null, Action errorCallBack = null)
    {
        GetOwnCandidateInfo(null, callback, errorCallBack);
    }

    public void GetOwnCandidateInfo(string account, Action<BeautyContestCandidate> callback = null, Action errorCallBack = null)
    {
        // Without a cached season, neither callback is invoked.
        if(_currentSeason==null) return;

        Debug.Log("[BeautyContest] GetOwnCandidateInfo");
        
        DofusPetsApi.Instance.BeautyContestGet(_currentSeason.Uid, account)
            .OnSuccess(result =>
            {
                Clear();
    
                if (callback != null) 
                    callback(result);
            })
            .OnError(e =>
            {
                Debug.LogWarning("Unable to load BeautyContestCandidate : " + e.ErrorCode + " > " + e.ErrorContent);
                if (errorCallBack != null) errorCallBack();
            })
            .Call();
    }

    public void Clear()
    {
    }

}
