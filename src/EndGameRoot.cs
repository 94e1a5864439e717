using UnityEngine;

/// <summary>
/// End-of-round panel that shows a victory or a defeat.
/// </summary>
public class EndGameRoot : MonoBehaviour
{
    public GameObject Victory;
    public GameObject Defeat;

    public void SetVictory(bool victory)
    {
        Victory.SetActive(victory);
        Defeat.SetActive(!victory);
    }
}
