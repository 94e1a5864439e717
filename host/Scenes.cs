using UnityEngine.StandIn;

/// <summary>
/// The scene table: each scene name with the root components it holds. The first is the boot scene.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Persistent objects that later scenes find, then the start component.
        Engine.RegisterScene(SceneHandler.Start,
            typeof(GameHandler), typeof(MainThread), typeof(ScreenFader), typeof(GlobalInputManager),
            typeof(MessageBox2), typeof(TranslationBase), typeof(Tutos), typeof(ItemManager),
            typeof(MiniGameLibrary), typeof(AchievementManager), typeof(ShopPackManager), typeof(AdManager),
            typeof(StartSceneHandler));
        Engine.RegisterScene(SceneHandler.Loading);
        Engine.RegisterScene(SceneHandler.Login, typeof(LoginSceneHandler), typeof(LoginSceneFader));
    }
}
