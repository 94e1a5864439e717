/*
 * A short-lived blast area. Its circle collider is set to MaxRadius, hits register only during the
 * first tenth of a second, and the object destroys itself after one second. Enemy blasts damage
 * InvaderBloc and InvaderPet; the other blasts damage InvaderMonster and InvaderMonsterSpecial.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    private const float Duration = 1;
    public float MaxRadius = 0.3f;
    private float CurrentDuration;
    
    private CircleCollider2D circleCollider2D;
    
    public bool Enemy;
    
    void Start()
    {
        CurrentDuration = Duration;
        circleCollider2D = GetComponent<CircleCollider2D>();
        circleCollider2D.radius = MaxRadius;
    }

    void Update()
    {
        if (CurrentDuration <= 0)
        {
            Destroy(this.gameObject);
        }

        var percentage = CurrentDuration / Duration;
        // Below 0.9 seconds remaining the collider stays off, so hits come only from the first 0.1
        // seconds.
        if (CurrentDuration < 0.9f)
        {
            circleCollider2D.enabled = false;
        }
        CurrentDuration -= Time.deltaTime;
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
                // The pet hit goes through the static InvaderPet instance, not the component that
                // was touched.
                InvaderPet.Instance.OnPetHit();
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
