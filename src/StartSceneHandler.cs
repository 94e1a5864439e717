using UnityEngine;

/// <summary>
/// Component of the first scene (Scenes/Start): loads the news, then signs in with what is stored
/// and opens the scene the result asks for.
/// </summary>
public class StartSceneHandler : MonoBehaviour
{
    void Start()
    {
        NewsManager.Instance.Refresh();
        new LoginGlobal
        {
            GoToMain = () => SceneHandler.Load(SceneHandler.Main),
            GoToEggCreation = () => SceneHandler.Load(User.Instance.IsTutorialDone(0) ? SceneHandler.EggCreation : SceneHandler.Tutorial),
            GoToLogin = () => SceneHandler.Load(SceneHandler.Login),
            OnNoNetwork = () => SceneHandler.Load(SceneHandler.Login)
        }.Start();
    }
}
