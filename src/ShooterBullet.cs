using UnityEngine;

/// <summary>
/// Pooled bullet of the shooter pet: it flies along its up axis, hurts the first monster it
/// touches by Damage and goes back to the pool (inactive) on a hit or off screen.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class ShooterBullet : MonoBehaviour
{
    public int Damage = 1;
    public float Speed = 15f;

    private Vector3 _screenSize;

    private void OnEnable()
    {
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
    }

    private void Update()
    {
        transform.position += transform.up * Speed * Time.deltaTime;
        Vector3 position = transform.position;
        if(position.y > _screenSize.y + 1f || position.x > _screenSize.x + 1f || position.x < -_screenSize.x - 1f)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        ShooterMonster monster = other.GetComponent<ShooterMonster>();
        if(monster == null || monster.IsDead)
        {
            return;
        }

        monster.OnHit(Damage);
        gameObject.SetActive(false);
    }
}
