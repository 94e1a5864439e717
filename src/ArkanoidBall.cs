/*
 * Moves one Arkanoid ball. On Start it registers with ArkanoidGameHandler, and Launch gives it a
 * velocity. Each frame it rescales that velocity to the shared, slowly rising Speed, or holds it
 * at IdleSpeed in slow mode. A hit on the racket's top picks a new direction from where the ball
 * struck, or, with the Magnet bonus, parents the ball to the racket until Launch is called again.
 * Block hits feed an achievement counter, walls push flat paths downward, and leaving the screen
 * reports the ball through OnBallFall.
 */
using Pelnerix.OMG.Audio;
using UnityEngine;

/// <inheritdoc />
/// <summary>
/// Manages the ball for the Arkanoid mini game.
/// </summary>
public class ArkanoidBall : MonoBehaviour
{
    public const float IdleSpeed = 2f;
    private const float BaseSpeed = 4f;
    /// <summary>
    /// Static, so every ball reads and raises the same value; ResetSpeed puts it back to BaseSpeed.
    /// </summary>
    public static float Speed;
    private const float MaxSpeed = 10f;
    private Vector3 _screenSize;
    private Vector2 _savedDir;
    public bool StuckToRacket;
    private Rigidbody2D _rigidBody2D;
    private int _blocStrikeCount;
    private CircleCollider2D _collider;
    private bool _ballFelt;

    /// <summary>
    /// These lazy lookups let Launch and ActivatePhysics work even when called before Start has
    /// run.
    /// </summary>
    private CircleCollider2D LazyCollider
    {
        get
        {
            if (_collider == null)
            {
                _collider = GetComponent<CircleCollider2D>();
            }
            return _collider;
        }
    }


    private Rigidbody2D LazyRigidBody
    {
        get
        {
            if (_rigidBody2D == null)
            {
                _rigidBody2D = GetComponent<Rigidbody2D>();
            }

            return _rigidBody2D;
        }
    }

    private void Start()
    {
        _collider = GetComponent<CircleCollider2D>();
        ArkanoidGameHandler.Instance.BallsCount++;
        // Top-right screen corner in world units; the fall test below mirrors it, so it treats the
        // view as centred on the world origin.
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
    }


    public void Launch(Vector2 direction)
    {
        transform.SetParent(null);
        _blocStrikeCount = 0;
        if (StuckToRacket)
        {
            StuckToRacket = false;
            // A ball held by the magnet ignores the passed direction and leaves along the one
            // saved when it was caught.
            direction = _savedDir;
        }
        ActivatePhysics(true);
        LazyRigidBody.velocity = direction * (ArkanoidGameHandler.Instance.SlowMode ? IdleSpeed : Speed);
    }


    private void Update()
    {
        if (_ballFelt)
        {
            return;
        }
        if (!ArkanoidGameHandler.Instance.IsGameOver() && ArkanoidGameHandler.Instance.BallLaunched)
        {
            // Ramp example: at level 4 the rate is (1 + 1) / 120, about 0.017 per second, so Speed
            // climbs from 4 to 10 in about 360 seconds of play.
            Speed += Time.deltaTime*(1 + CommonMiniGameHandler.Instance.Level/4f)/120f;
            LazyRigidBody.velocity = LazyRigidBody.velocity.normalized *(ArkanoidGameHandler.Instance.SlowMode ? IdleSpeed : Speed);
            // Speed itself keeps rising; only the applied velocity is capped at MaxSpeed.
            LazyRigidBody.velocity = Vector2.ClampMagnitude(LazyRigidBody.velocity, MaxSpeed);
            Debug.Log("Magn = " + LazyRigidBody.velocity.magnitude);
        }

        // Half a world unit of margin past the bottom or either side; _ballFelt then stops further
        // updates, so the fall is reported once.
        if (transform.position.y < -_screenSize.y - 0.5 || transform.position.x < -_screenSize.x - 0.5 || transform.position.x > _screenSize.x + 0.5)
        {
            _ballFelt = true;
            ArkanoidGameHandler.Instance.OnBallFall(this);
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        // A stuck or not yet launched ball ignores contacts.
        if (StuckToRacket || !ArkanoidGameHandler.Instance.BallLaunched)
        {
            return;
        }
        if (col.gameObject.name == "Racket")
        {
            // If the racket's top is above the ball's centre, the contact is on the side or
            // underside and is left to the plain physics bounce.
            if (col.collider.bounds.max.y > LazyCollider.bounds.center.y)
            {
                return;
            }
            AudioManager.Play("event:/GAME/Arcanoid/GAM_Arcanoid_PlayerBarHit");
            ArkanoidGameHandler.Instance.Combo = 0;
            // Example: a ball 0.3 right of a 1.5-wide racket's centre gives 0.2 and leaves along
            // (0.2, 1) normalized; beyond 0.45 either way (the edge is at 0.5) counts as a corner
            // hit.
            var x = RacketHitFactor(transform.position, col.transform.position, col.collider.bounds.size.x);
            if (Mathf.Abs(x) > 0.45f)
                AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.ArkanoidRacketCorners, 1);
            var direction = new Vector2(x, 1).normalized;

            if (ArkanoidGameHandler.Instance.HasActiveBonus(ArkanoidBonusType.Magnet))
            {
                if (col.collider.bounds.max.y > col.transform.position.y)
                {
                    StuckToRacket = true;
                    _savedDir = direction;
                    LazyRigidBody.velocity = Vector2.zero;
                    // Parented so it moves with the racket; Launch later detaches it.
                    transform.SetParent(col.transform);
                    return;
                }
            }
            Launch(direction);
        }
        else if (col.gameObject.CompareTag("ArkanoidBloc"))
        {
            ++_blocStrikeCount;
            AchievementManager.Instance.SetAchievementValue(AchievementEvent.ArkanoidBlocStrike, _blocStrikeCount);
        }
        else if (col.gameObject.CompareTag("Wall"))
        {
            Debug.Log("Wall detected");
            // Any vertical speed under 0.05, downward ones included, gets an extra 0.1 downward
            // push, so a ball moving almost flat between walls picks up a vertical component.
            if (LazyRigidBody.velocity.y < 0.05)
            {
                Debug.Log("Horizontal detected");
                LazyRigidBody.velocity += Vector2.down*0.1f;
            }
        }
    }

    private float RacketHitFactor(Vector2 ballPos, Vector2 racketPos, float racketWidth)
    {
        // Horizontal offset as a fraction of racket width: 0 at the centre, about plus or minus
        // 0.5 at the edges.
        return (ballPos.x - racketPos.x)/racketWidth;
    }


    private float BlocHitFactor(Vector2 ballPos, Vector2 blocPos, float blocHeight)
    {
        return (ballPos.y - blocPos.y)/blocHeight;
    }

    public static void ResetSpeed()
    {
        Speed = BaseSpeed;
    }

    public void ActivatePhysics(bool activate)
    {
        // Turning physics off also disables the collider, so the ball passes through everything
        // while off.
        LazyRigidBody.mass = activate ? 0.0001f : 0;
        LazyCollider.enabled = activate;
    }
}
