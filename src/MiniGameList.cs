/*
 * Data asset holding the list of all mini-game definitions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MiniGameList : ScriptableObject
{
    [JsonData]
    public List<MiniGame> MiniGameInfosList = new List<MiniGame>();
}
