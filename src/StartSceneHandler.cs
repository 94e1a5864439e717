using System.Collections;
using UnityEngine;

/// <summary>
/// Component of the first scene (Scenes/Start): loads the news, then signs in with what is stored
/// and opens the scene the result asks for.
/// </summary>
public class StartSceneHandler : MonoBehaviour
{
    IEnumerator Start()
    {
        // Reloaded by SceneHandler (the demo's relaunch), the scene starts while that load still
        // runs, and a Load asked for before it ends is dropped.
        while (SceneHandler.LoadingScene)
        {
            yield return null;
        }
        NewsManager.Instance.Refresh();
        // The store opens once, at the start: the shop's packs, the money packs' prices and the
        // main screen's pack timer read its products.
        Pelnerix.Purchasing.PelnerixIapButton.PelnerixIapButtonStoreManager.Instance.Initialize(delegate { });
        new LoginGlobal
        {
            GoToMain = () => SceneHandler.Load(SceneHandler.Main),
            GoToEggCreation = () => SceneHandler.Load(User.Instance.IsTutorialDone(0) ? SceneHandler.EggCreation : SceneHandler.Tutorial),
            GoToLogin = () => SceneHandler.Load(SceneHandler.Login),
            OnNoNetwork = () => SceneHandler.Load(SceneHandler.Login)
        }.Start();
    }
}
