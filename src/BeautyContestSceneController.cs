/*
 * Switches the beauty contest scene between its normal UI and a camera mode. Awake binds the back
 * input to loading the main scene, and entering camera mode rebinds it to leaving camera mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeautyContestSceneController : MonoBehaviour
{
    public GameObject CameraModeRoot;
    public GameObject CameraModeUIRoot;

    public GameObject BeautyContestUIRoot;

    public Button CameraModeButton;

    public static BeautyContestSceneController Instance;

    private void Awake()
    {
        // Keeps the first instance as the static Instance and destroys the game object of any
        // later one.
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);

        CameraModeButton.onClick.AddListener(() => SwitchCameraMode(true));
        GlobalInputManager.Instance.OnBack(() => SceneHandler.Load(SceneHandler.Main));
    }

    public void SwitchCameraMode(bool toCamera)
    {
        // The contest UI is always set to the opposite state of the two camera roots.
        BeautyContestUIRoot.SetActive(!toCamera);
        CameraModeRoot.SetActive(toCamera);
        CameraModeUIRoot.SetActive(toCamera);
        if (toCamera) GlobalInputManager.Instance.OnBack(() => SwitchCameraMode(false));
    }
}
