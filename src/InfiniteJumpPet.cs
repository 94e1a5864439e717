/*
 * Moves the jumper pet by hand each frame rather than through physics. Update counts down the
 * bonus timers, then applies steering, then rocket speed or gravity with the parachute cap, and
 * finally checks the goal height and the fall line DeadY. Trigger contacts go through OnTouch to
 * the goal, bonuses, coins, meteors or platforms. Meteor hits and falls draw on the same lives;
 * LoseLife chooses between a rebirth and ending the game through CommonMiniGameHandler. Restart
 * and Reborn are called from outside to reset the motion or to put the pet back in view.
 */
using System.Collections;
using Pelnerix.OMG.Audio;
using UnityEngine;

/// <summary>
/// The pet of the infinite jump. It falls and bounces on platforms, steers toward the side where
/// a finger (or the mouse) is held, picks up coins and bonuses, loses a life on a meteor unless
/// shielded or rocketing, and one when it falls below DeadY (it is then reborn on a new start
/// platform). Reaching the goal wins; losing the last life loses. Bonus times below 0 are off.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(Rigidbody2D))]
public class InfiniteJumpPet : MonoBehaviour
{
    public static InfiniteJumpPet Instance;

    public const int MaxLife = 3;
    private const float JumpSpeed = 10f;
    private const float Gravity = 20f;
    private const float ParachuteFallSpeed = 2f;
    private const float RocketSpeed = 15f;
    private const float SteerSpeed = 6f;
    private const float HitInvulnerability = 1.5f;

    public Collider2D PetCollider;
    /// <summary>
    /// Starts at MaxLife and only LoseLife lowers it; RemainingLife never reports below 0.
    /// </summary>
    public int m_lifePoint = MaxLife;
    [HideInInspector]
    public float DeadY;
    [HideInInspector]
    public float ParaChuteTime = -1f;
    [HideInInspector]
    public float ShieldTime = -1f;
    [HideInInspector]
    public float MagnetTime = -1f;
    [HideInInspector]
    public float RocketTime = -1f;

    public GameObject ShieldPrefab;
    public GameObject MagnetPrefab;
    public GameObject HyperLightPrefab;

    private Vector2 _velocity;
    private int _lostLifeCount;
    /// <summary>
    /// Grace countdown after a meteor hit or a rebirth; while it is above 0, meteors are ignored.
    /// </summary>
    private float _hitTime = -1f;
    private GameObject _shield;
    private GameObject _magnet;
    private GameObject _hyperLight;
    /// <summary>
    /// World x of the screen's right edge. Steering clamps x to plus or minus this value, which
    /// matches both screen edges when the camera sits at x = 0.
    /// </summary>
    private float _halfWidth;

    private void Awake()
    {
        if(Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        PetCollider = GetComponent<BoxCollider2D>();
        // The pet moves itself; its body only takes part in the trigger contacts.
        GetComponent<Rigidbody2D>().gravityScale = 0f;
    }

    private void Start()
    {
        _halfWidth = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).x;
        transform.position = InfiniteJumpBoardManager.Instance.HeadPlatformPos + Vector3.up;
        // The pet dies once it drops 6 units below its start; Reborn moves this line along with
        // the camera.
        DeadY = transform.position.y - 6f;
        _velocity = Vector2.up * JumpSpeed;
    }

    public int RemainingLife()
    {
        return Mathf.Max(0, m_lifePoint);
    }

    public int LostLifeCount()
    {
        return _lostLifeCount;
    }

    private void Update()
    {
        // Before the start and after game over the pet is frozen: no timers tick and nothing
        // moves.
        if(!CommonMiniGameHandler.Instance.GameStarted || CommonMiniGameHandler.Instance.IsGameOver())
        {
            return;
        }

        float dt = Time.deltaTime;
        TickBonuses(dt);
        Steer(dt);

        // The rocket sets the vertical speed outright every frame, overriding gravity and any
        // bounce.
        if(RocketTime > 0)
        {
            _velocity.y = RocketSpeed;
        }
        else
        {
            // Example: starting from the jump speed of 10 with gravity 20, the pet rises for 0.5 s
            // and peaks 2.5 units up.
            _velocity.y -= Gravity * dt;
            // The parachute only caps the falling speed at 2; rising is left untouched.
            if(ParaChuteTime > 0 && _velocity.y < -ParachuteFallSpeed)
            {
                _velocity.y = -ParachuteFallSpeed;
            }
        }

        transform.position += (Vector3) (_velocity * dt);

        if(transform.position.y >= InfiniteJumpBoardManager.Instance.LevelLenght())
        {
            OnGoal();
        }
        else if(transform.position.y < DeadY)
        {
            AudioManager.Play("event:/GAME/Jumper/GAM_Jumper_Fall");
            // Only a pet with lives left is reborn; on the last life LoseLife has already ended
            // the round.
            if(LoseLife())
            {
                Reborn();
            }
        }
    }

    private void TickBonuses(float dt)
    {
        // Timers keep decreasing while unused, so they stay negative; a bonus is active only while
        // its time is above 0.
        ParaChuteTime -= dt;
        ShieldTime -= dt;
        MagnetTime -= dt;
        RocketTime -= dt;
        _hitTime -= dt;
        // The effect object is destroyed on the first tick after its time runs out, and the null
        // check keeps that to once.
        if(ShieldTime < 0 && _shield != null)
        {
            Destroy(_shield);
        }

        if(MagnetTime < 0 && _magnet != null)
        {
            Destroy(_magnet);
        }

        if(RocketTime < 0 && _hyperLight != null)
        {
            Destroy(_hyperLight);
        }
    }

    /// <summary>
    /// A finger (or the mouse button) held left or right of the pet moves it that way.
    /// </summary>
    private void Steer(float dt)
    {
        Vector3 screenPoint;
        // The first touch takes priority over the mouse; with no input, x stays as it is.
        if(Input.touchCount > 0)
        {
            screenPoint = Input.GetTouch(0).position;
        }
        else if(Input.GetMouseButton(0))
        {
            screenPoint = Input.mousePosition;
        }
        else
        {
            return;
        }

        float targetX = Camera.main.ScreenToWorldPoint(screenPoint).x;
        // The pet moves at most SteerSpeed units per second toward the finger. At 60 fps one step
        // is at most 0.1 units, and a closer target is reached exactly.
        float step = Mathf.Clamp(targetX - transform.position.x, -SteerSpeed * dt, SteerSpeed * dt);
        float x = Mathf.Clamp(transform.position.x + step, -_halfWidth, _halfWidth);
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        OnTouch(other);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Stay also calls OnTouch, so a pet that already overlapped a platform when it began
        // falling still bounces.
        OnTouch(other);
    }

    private void OnTouch(Collider2D other)
    {
        // Contacts after game over, and contacts with disabled colliders, are ignored.
        if(CommonMiniGameHandler.Instance.IsGameOver() || !other.enabled)
        {
            return;
        }

        if(other.GetComponentInParent<InfiniteJumpGoal>() != null)
        {
            OnGoal();
            return;
        }

        InfiniteJumpBonus bonus = other.GetComponentInParent<InfiniteJumpBonus>();
        if(bonus != null)
        {
            bonus.OnCollect();
            return;
        }

        InfiniteJumpBoardObject boardObject = other.GetComponent<InfiniteJumpBoardObject>();
        if(boardObject == null)
        {
            return;
        }

        if(boardObject.Type == JumpObjectType.COIN)
        {
            AudioManager.Play("event:/GAME/Jumper/GAM_Jumper_Coin");
            CommonMiniGameHandler.Instance.Coins++;
            other.gameObject.SetActive(false);
        }
        else if(boardObject.Type == JumpObjectType.METEOR)
        {
            OnMeteor(other.gameObject);
        }
        else if(_velocity.y <= 0 && transform.position.y > other.bounds.center.y)
        {
            // This is reached only while the pet is falling or still and above the collider's
            // centre, so the pet passes up through platforms from below.
            InfiniteJumpPlatform platform = other.GetComponent<InfiniteJumpPlatform>();
            // A platform supplies its own bounce factor through OnBounce; any other board object
            // bounces at the full JumpSpeed.
            float factor = platform != null ? platform.OnBounce() : 1f;
            AudioManager.Play("event:/GAME/Jumper/GAM_Jumper_Jump");
            _velocity.y = JumpSpeed * factor;
        }
    }

    private void OnMeteor(GameObject meteor)
    {
        // While shielded, rocketing or in the grace period, the pet ignores the meteor and the
        // meteor stays active.
        if(ShieldTime > 0 || RocketTime > 0 || _hitTime > 0)
        {
            return;
        }

        AudioManager.Play("event:/GAME/Jumper/GAM_Jumper_Hit");
        meteor.SetActive(false);
        // Starts the grace period so another meteor cannot take a second life straight away.
        _hitTime = HitInvulnerability;
        LoseLife();
    }

    /// <summary>
    /// Returns true while lives are left; the last one ends the round as lost.
    /// </summary>
    private bool LoseLife()
    {
        m_lifePoint--;
        _lostLifeCount++;
        if(m_lifePoint > 0)
        {
            return true;
        }

        // The collider is turned off so no more triggers arrive after the loss; Restart turns it
        // back on.
        PetCollider.enabled = false;
        CommonMiniGameHandler.Instance.OnGameOver(false);
        return false;
    }

    private void OnGoal()
    {
        CommonMiniGameHandler.Instance.OnGameOver(true);
    }

    /// <summary>
    /// Clears the bonuses and the motion, e.g. after a paid retry.
    /// </summary>
    public void Restart()
    {
        ParaChuteTime = -1f;
        ShieldTime = -1f;
        MagnetTime = -1f;
        RocketTime = -1f;
        _hitTime = -1f;
        // Velocity is zeroed, so the pet falls from where it stands. Lives and position are left
        // unchanged.
        _velocity = Vector2.zero;
        PetCollider.enabled = true;
    }

    /// <summary>
    /// Puts the pet back in view on a new start platform, jumping.
    /// </summary>
    public void Reborn()
    {
        // The new start platform is spawned before the pet is placed one unit above the camera's
        // centre.
        InfiniteJumpBoardManager.Instance.SpawnNewStart();
        float y = Camera.main.transform.position.y;
        transform.position = new Vector3(0f, y + 1f, transform.position.z);
        DeadY = y - 6f;
        _velocity = Vector2.up * JumpSpeed;
        _hitTime = HitInvulnerability;
    }

    public void SpawnShield()
    {
        _shield = SpawnFx(ShieldPrefab);
    }

    public void SpawnMagnet()
    {
        _magnet = SpawnFx(MagnetPrefab);
    }

    public void SpawnHyperLight()
    {
        _hyperLight = SpawnFx(HyperLightPrefab);
    }

    private GameObject SpawnFx(GameObject prefab)
    {
        GameObject fx = Instantiate(prefab, transform);
        fx.transform.localPosition = Vector3.back;
        return fx;
    }
}
