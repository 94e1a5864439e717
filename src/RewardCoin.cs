/*
 * A coin that pops out with a random sideways speed, falls under per-frame gravity until its
 * sprite reaches y = -3, and is collected when it touches the pet. After landing, if the game is
 * over, it jumps once to the pet's position. It is destroyed after MaxLifeTime seconds in any
 * case.
 */
using DG.Tweening;
using UnityEngine;

public class RewardCoin : MonoBehaviour
{
    public GameObject destroyFX;
    public Vector3 destroyFXOffset;
    public bool GameOverTriggered = false;

    private Vector3 m_localSpeed;
    private SpriteRenderer _sprite;

    public float XDamping = 0.02f;
    public float MaxYSpeed = 10f;
    public float GravityFactor = 1f;
    public Vector2 StartSpeed = new Vector2(3.3f, 2.5f);
    public float MaxLifeTime = 3f;

    private float m_lifeTime = 0;
    private bool m_falling = true;

    public void Start()
    {
        // x is StartSpeed.x times a value in [-0.5, 0.5], so up to about ±1.65 with the defaults.
        m_localSpeed = new Vector3((StartSpeed.x * (Random.value-0.5f)), StartSpeed.y, 0);
        _sprite = GetComponentInChildren<SpriteRenderer>();
    }

    private void OnDestroy()
    {
        // Kills the jump tween so it no longer drives this transform after destruction.
        transform.DOKill();
    }

    public void Update()
    {
        m_lifeTime += Time.deltaTime;

        if (m_falling)
        {
            // Damping and gravity are applied per frame, not per second, so the arc depends on the
            // frame rate.
            m_localSpeed.x *= 1f - XDamping;
            m_localSpeed.y -= GravityFactor;
            m_localSpeed.y = Mathf.Clamp(m_localSpeed.y, -MaxYSpeed, MaxYSpeed);
            transform.position += (m_localSpeed * Time.deltaTime);
        }
        else if (InvaderGameHandler.Instance.IsGameOver())
        {
            if (!GameOverTriggered)
            {
                GameOverTriggered = true;
                // GameOverTriggered ensures a single jump: power 2, one hop, lasting one second.
                transform.DOJump(InvaderPet.Instance.transform.position, 2, 1, 1f);
            }
        }

        if(m_lifeTime > MaxLifeTime)
        {
            Destroy(gameObject);
        }

        //Border
        
        if (_sprite.bounds.min.y < -3)
        {
            // Lifts the coin so half its sprite height sits above -3, then stops its fall.
            transform.position = new Vector3(transform.position.x,-3 + _sprite.bounds.size.y / 2, 0);
            m_falling = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        InvaderPet pet = other.GetComponent<InvaderPet>();
        if (pet != null)
        {
            // Counts the coin and, if an AchievementManager exists, reports one CollectPieces
            // event.
            CommonMiniGameHandler.Instance.Coins++;
            if (AchievementManager.Instance != null)
            {
                AchievementManager.Instance.UpdateAchievementValue(AchievementEvent.CollectPieces, 1);
            }
            
            Instantiate(destroyFX, transform.position + destroyFXOffset, Quaternion.identity);
			Pelnerix.OMG.Audio.AudioManager.Play ("event:/GAME/Invader/GAM_Invader_Coin");
            Destroy(this.gameObject);
        }
    }
}
