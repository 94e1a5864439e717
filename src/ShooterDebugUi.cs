/*
 * Shows the game handler's current speed every frame. At start it removes itself unless the
 * DebugMode player preference is non-zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShooterDebugUi : MonoBehaviour
{
    public Text SpeedText;

    private void Start()
    {
        if (PlayerPrefs.GetInt("DebugMode") == 0)
            Destroy(gameObject);
    }

    private void Update()
    {
        SpeedText.text = "Speed = " + ShooterGameHandler.Instance.CurrentSpeed;
    }
}
