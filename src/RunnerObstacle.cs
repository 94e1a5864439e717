using UnityEngine;

/// <summary>
/// Something the shooter pet can touch: an enemy bullet (flies along its up axis), a wall, a coin
/// or a bonus (fall down; the coin magnet pulls coins). It moves on the board's time, so a freeze
/// stops it, and it is removed when touched or off screen.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class RunnerObstacle : MonoBehaviour
{
    public RunnerContentType ContentType;
    public ShooterBonusType BonusType;
    public float Speed = 6f;
    public float FallSpeed = 2f;

    private const float MagnetSpeed = 8f;
    private Vector3 _screenSize;

    private void Start()
    {
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
    }

    private void Update()
    {
        float dt = Time.deltaTime * ShooterBoard.Instance.GetLocalDT();
        switch(ContentType)
        {
            case RunnerContentType.EnemyBullet:
                transform.position += transform.up * Speed * dt;
                break;
            case RunnerContentType.Coin:
                if(ShooterBoard.Instance.CoinMagnetActive && ShooterPet.Instance != null)
                {
                    Vector3 toPet = ShooterPet.Instance.transform.position - transform.position;
                    transform.position += Vector3.ClampMagnitude(toPet, MagnetSpeed * dt);
                }
                else
                {
                    transform.position += Vector3.down * FallSpeed * dt;
                }

                break;
            default:
                transform.position += Vector3.down * FallSpeed * dt;
                break;
        }

        Vector3 position = transform.position;
        if(position.y < -_screenSize.y - 1f || position.y > _screenSize.y + 2f || Mathf.Abs(position.x) > _screenSize.x + 1f)
        {
            Destroy(gameObject);
        }
    }

    public void OnTouch()
    {
        Destroy(gameObject);
    }
}
