/*
 * Makes the attached button load the evolution scene by its resource path when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToEvolutionScene : MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() =>
        {
            SceneHandler.Load("Scenes/EvolutionScene");
        });
    }

    void Update()
    {

    }
}
