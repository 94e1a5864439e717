using UnityEngine;

/// <summary>
/// The news and offers dialog of GameHandler.NewsPrefab. Nothing in the game opens it yet.
/// </summary>
public class UiNewsOffersController : MonoBehaviour
{
}
