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
            typeof(DemoHandler), typeof(StartSceneHandler));
        Engine.RegisterScene(SceneHandler.Loading);
        Engine.RegisterScene(SceneHandler.Login, typeof(LoginSceneHandler), typeof(LoginSceneFader));
        // The kiosk's end screen (DemoHandler loads it when the demo time is over; host option --demo).
        Engine.RegisterScene(SceneHandler.Demo, typeof(EndDemoHandler));
        // The test screens, which nothing in the game opens (host option --scene).
        Engine.RegisterScene(SceneHandler.ChatTest, typeof(ChatTest), typeof(MicrophoneUsing));
        Engine.RegisterScene(SceneHandler.SpinWheel, typeof(SpinWheel));
        // The pet first: the HUD, the desire bubble and the scene controller reach it from their Awake.
        Engine.RegisterScene(SceneHandler.Main,
            typeof(Pet), typeof(PetGestures), typeof(PetDesireManager), typeof(CharacFeedbackManager),
            typeof(SicknessStatus), typeof(InGameUIController), typeof(BackgroundManager), typeof(MainScene),
            typeof(ToEvolutionScene));
        // The evolution screen, a scene of its own (ToEvolutionScene loads it; its Back loads main again).
        Engine.RegisterScene(SceneHandler.Evolution, typeof(EvolutionRoot));
        // A new pet: the pet and its HUD as in main, hidden until the egg breaks, then the egg scene's controller.
        Engine.RegisterScene(SceneHandler.EggCreation,
            typeof(Pet), typeof(PetGestures), typeof(PetDesireManager), typeof(CharacFeedbackManager),
            typeof(SicknessStatus), typeof(InGameUIController), typeof(BackgroundManager), typeof(EggInputManager),
            typeof(EggCreationSceneHandler));
        Engine.RegisterScene(SceneHandler.Tutorial,
            typeof(Pet), typeof(PetGestures), typeof(PetDesireManager), typeof(CharacFeedbackManager),
            typeof(SicknessStatus), typeof(InGameUIController), typeof(BackgroundManager), typeof(EggInputManager),
            typeof(TutorialSceneHandler));
        // Mini-games: the menu, then one scene per game (MiniGameList.json names them); the camera first.
        Engine.RegisterScene(SceneHandler.MiniGame, typeof(MiniGameSelectionController));
        Engine.RegisterScene("Scenes/MiniGames/WhacAMole",
            typeof(BWEffect), typeof(CommonMiniGameHandler), typeof(WamGameHandler), typeof(WamBoard), typeof(WamUiController));
        Engine.RegisterScene("Scenes/MiniGames/Match3",
            typeof(BWEffect), typeof(CommonMiniGameHandler), typeof(Match3GameHandler), typeof(Match3Board));
        Engine.RegisterScene("Scenes/MiniGames/Snake",
            typeof(BWEffect), typeof(CommonMiniGameHandler), typeof(SnakeGameHandler));
        Engine.RegisterScene("Scenes/MiniGames/Invader",
            typeof(BWEffect), typeof(CommonMiniGameHandler), typeof(InvaderGameHandler), typeof(InvaderPet), typeof(InvaderUI),
            typeof(InvaderGround));
        Engine.RegisterScene("Scenes/MiniGames/Arkanoid", typeof(BWEffect), typeof(CommonMiniGameHandler), typeof(ArkanoidGameHandler));
        Engine.RegisterScene("Scenes/MiniGames/InfiniteJump",
            typeof(BWEffect), typeof(InfiniteJumpSmoothFollowCamera), typeof(CommonMiniGameHandler), typeof(InfiniteJumpGameHandler),
            typeof(InfiniteJumpBoardManager), typeof(InfiniteJumpPet));
        Engine.RegisterScene("Scenes/MiniGames/Shooter",
            typeof(BWEffect), typeof(CommonMiniGameHandler), typeof(ShooterGameHandler), typeof(ShooterBoard), typeof(ShooterPet),
            typeof(ShooterUI), typeof(ShooterProgress));
        Engine.RegisterScene(SceneHandler.FriendVisit1, typeof(VisitMenuController));
        Engine.RegisterScene(SceneHandler.FriendVisit2, typeof(FriendVisitController));
        // The garden: its menu sits on the dialog's object (Components/GardenDialog.json).
        Engine.RegisterScene(SceneHandler.Garden, typeof(GardenDialog));
        // The beauty contest: its pages and the camera mode sit under the scene controller (Components/BeautyContestSceneController.json).
        Engine.RegisterScene(SceneHandler.BeautyContest, typeof(BeautyContestSceneController));
    }
}
