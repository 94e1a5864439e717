/*
 * Shows the game handler's current monster speed and shot cooldown range each frame, but only when
 * the DebugMode preference is nonzero.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvaderDebugUI : MonoBehaviour
{
    public Text SpeedText;

    void Start()
    {
        // A missing DebugMode key also reads as 0, so the debug panel is removed.
        if (PlayerPrefs.GetInt("DebugMode") == 0)
        {
            Destroy(this.gameObject);
            return;
        }
    }

    void Update()
    {
        InvaderGameHandler invaderGameHandler = InvaderGameHandler.Instance;
        this.SpeedText.text = "Speed = " + invaderGameHandler.CurrentMonstersSpeed + "\nFireRate = " + invaderGameHandler.ShootCoolDownMin + "~" + invaderGameHandler.ShootCoolDownMax;
    }
}
