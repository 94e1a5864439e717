using UnityEngine;

/// <summary>
/// The shooter's play field (its object is named "ShooterBoard"). It runs the waves on its own
/// time rate, which the freeze shield slows down and stops, and holds the coin magnet.
/// </summary>
public class ShooterBoard : MonoBehaviour
{
    public static ShooterBoard Instance;

    public ShooterWaveControler WaveControler = new ShooterWaveControler();
    [HideInInspector]
    public bool CoinMagnetActive;

    private float _localDT = 1f;

    private void Awake()
    {
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        gameObject.name = "ShooterBoard";
    }

    private void Update()
    {
        if(!CommonMiniGameHandler.Instance.GameStarted || CommonMiniGameHandler.Instance.IsGameOver())
        {
            return;
        }

        WaveControler.Advance(Time.deltaTime * _localDT);
    }

    public void SetDT(float dt)
    {
        _localDT = Mathf.Max(0f, dt);
    }

    public float GetLocalDT()
    {
        return _localDT;
    }
}
