using UnityEngine;

/// <summary>
/// Behavior of the speciel monster
/// </summary>
public class InvaderMonsterSpecial : MonoBehaviour
{
    public int Score;
    public int Speed = 2;
    private Vector3 _screenSize;
    private bool _killed;
    void Start()
    {
        // World position of the top-right screen corner.
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
    }

    void Update()
    {
        // move to the left, and deactivated if exit the screen
        transform.position += Vector3.left*Time.deltaTime*Speed;
        // Deactivated, not destroyed, once its right edge passes the mirror of the right screen
        // edge. This assumes the camera is centred on x 0.
        if (GetComponent<SpriteRenderer>().bounds.max.x < -_screenSize.x)
        {
            gameObject.SetActive(false);
        }

        
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        GameObject otherGameObject = other.gameObject;
        InvaderBullet invaderBullet = otherGameObject.GetComponent<InvaderBullet>();
        if (invaderBullet != null && !invaderBullet.Enemy)
        {
            otherGameObject.SetActive(false);

            Kill();
        }
    }

    public void Kill()
    {
        // Once only: two hits in one step come before Destroy takes effect.
        if (_killed)
            return;
        _killed = true;
        Pelnerix.OMG.Audio.AudioManager.Play("event:/GAME/Invader/GAM_Invader_MobExplode");
        InvaderGameHandler.Instance.OnSpecialMonsterKilled(this);
        // Every special monster kill drops a bonus.
        GameObject go = InvaderGameHandler.Instance.GetBonus();
        go.transform.position = transform.position;

        Destroy(gameObject);
    }
}
