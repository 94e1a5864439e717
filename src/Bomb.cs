/*
 * A falling timed bomb. It drops at 5 units per second until it touches an InvaderBloc or
 * InvaderGround, blinks red and white along BlinkCurve, and after three seconds replaces itself
 * with an enemy Explosion. The object it lands on is kept in m_restingOn, so losing that object
 * makes the bomb fall again.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
    private const float Duration = 3;
    private float CurrentDuration;
    public GameObject ExplosionPrefab;
    
    private SpriteRenderer _sprite;
    private Collider2D _collider;
    public AnimationCurve BlinkCurve;
    
    private GameObject m_restingOn;
    private bool m_falling = true;
    
    void Start()
    {
        CurrentDuration = Duration;
        _sprite = GetComponentInChildren<SpriteRenderer>();
        _collider = GetComponent<Collider2D>();
    }

    void Update()
    {
        if (CurrentDuration <= 0)
        {
            Burst();
        }

        var percentage = CurrentDuration / Duration;

        if (m_falling)
        {
            // While falling, the collider is off for the last fifth of the fuse, that is below 3 ×
            // 0.2 = 0.6 seconds left; once landed it keeps its last setting.
            _collider.enabled = percentage > 0.2f;
            transform.position += ( -Vector3.up * Time.deltaTime * 5);

        }
        CurrentDuration -= Time.deltaTime;
        // BlinkCurve is sampled at the elapsed fraction, so 0 at spawn and 1 at the burst; values
        // above 0.5 show red.
        _sprite.color = BlinkCurve.Evaluate(1-percentage) > 0.5f ? Color.red : Color.white;

        // Destroyed Unity objects compare equal to null, so a bomb whose support is destroyed
        // starts falling again.
        if (m_restingOn == null)
        {
            
            m_falling = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        GameObject otherGameObject = other.gameObject;
        
        if (otherGameObject.GetComponent<InvaderBloc>())
        {
            m_restingOn = otherGameObject;
            m_falling = false;
        }

        if (otherGameObject.GetComponent<InvaderGround>())
        {
            m_restingOn = otherGameObject;
            m_falling = false;
        }
    }

    private void Burst()
    {
        GameObject explosion = Instantiate(ExplosionPrefab);
        explosion.transform.localPosition = this.transform.position;
        // Marking the blast as Enemy makes it damage blocs and the pet instead of monsters.
        explosion.GetComponent<Explosion>().Enemy = true;
        Destroy(this.gameObject);
    }
}
