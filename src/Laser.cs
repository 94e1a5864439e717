/*
 * A moving laser beam that lives 2.2 seconds and travels 5 units per second: upward normally and
 * downward when Enemy is set. Its collider is active only for the first 80% of its life. Enemy
 * beams damage blocs and the pet, and the other beams damage monsters.
 */
using UnityEngine;

public class Laser : MonoBehaviour
{
    private const float MaxLenght = 40;
    private const float Duration = 2.2f;
    private float CurrentDuration;

    private SpriteRenderer _sprite;

    public bool Enemy;

    private Collider2D _collider;
    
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
            Destroy(this.gameObject);
        }

        var percentage = CurrentDuration / Duration;
        // 2.2 × 0.8 = 1.76 s of hits; the last 0.44 s does no damage.
        _collider.enabled = percentage > 0.2f;

        CurrentDuration -= Time.deltaTime;
        
        // The sign flips the travel direction, so an enemy beam descends toward the pet.
        transform.position += (Enemy ? -1 : 1) * (Vector3.up * Time.deltaTime * 5);

    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (Enemy)
        {
            if (other.GetComponent<InvaderBloc>())
            {
                other.GetComponent<InvaderBloc>().OnHit();
            }

            if (other.GetComponent<InvaderPet>())
            {
                InvaderPet.Instance.OnPetHit();
            }

            // Only an enemy beam is removed by the ground; the other beams keep moving through
            // monsters they hit.
            if (other.GetComponent<InvaderGround>())
            {
                Destroy(this.gameObject);
            }
        }
        else
        {
            if (other.GetComponent<InvaderMonster>())
            {
                other.GetComponent<InvaderMonster>().Hit();
            }
            
            if (other.GetComponent<InvaderMonsterSpecial>())
            {
                other.GetComponent<InvaderMonsterSpecial>().Kill();
            }
        }
    }
}
