using UnityEngine;

/// <summary>
/// Pooled plain bullet of the invader game. It flies along its up axis and goes back to the pool
/// (inactive) when it leaves the screen or bursts. The monsters' pool marks its bullets Enemy; the
/// pet has a pool of its own. An enemy bullet wears the defence blocks it touches.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class InvaderBullet : MonoBehaviour
{
    public bool Enemy;
    public float Speed = 10f;
    public GameObject BurstPrefab;

    private Vector3 _screenSize;

    private void OnEnable()
    {
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
    }

    private void Update()
    {
        transform.position += transform.up * Speed * Time.deltaTime;
        if(transform.position.y > _screenSize.y + 1f || transform.position.y < -_screenSize.y - 1f)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(!Enemy)
        {
            return;
        }

        InvaderBloc bloc = other.GetComponent<InvaderBloc>();
        if(bloc != null)
        {
            bloc.OnHit();
            Burst();
        }
    }

    public void Burst()
    {
        if(BurstPrefab != null)
        {
            Instantiate(BurstPrefab, transform.position, Quaternion.identity);
        }

        gameObject.SetActive(false);
    }
}
