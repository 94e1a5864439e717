/*
 * Holds the board's holes and spawns each new mole in a randomly chosen hole whose mole is Hidden;
 * if none is free, the request is dropped. Initialize hides the mole in every hole.
 */
using System.Collections.Generic;
using Assets.Scripts.game.miniGames.WhacAMole;
using UnityEngine;

public class WamBoard : MonoBehaviour
{
    public GameObject HolePrefab;
    public List<Hole> Holes;

    private void Start()
    {
    }

    public void SpawnMole(MoleType type, float outDuration)
    {
        List<int> freeHoles = new List<int>();
        for (int index = 0; index < Holes.Count; ++index)
        {
            if (Holes[index].MyMole.State == MoleState.Hidden)
                freeHoles.Add(index);
        }
        if (freeHoles.Count == 0)
            return;
        int pick = (int)(Random.value * freeHoles.Count);
        // Speed moles stay out for half the given duration.
        Holes[freeHoles[pick]].SpawnMole(type, outDuration * (type == MoleType.Speed ? 0.5f : 1f));
    }

    public void Initialize()
    {
        foreach (Hole hole in Holes)
            hole.HideMole();
    }
}
