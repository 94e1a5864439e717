/*
 * Moves a projectile along its own up axis at a speed that ramps toward a cap, and removes it once
 * it leaves the screen vertically. On trigger contact it spawns an explosion and destroys itself.
 * Enemy rockets react to blocs, the pet and the ground, and play an explosion sound. Other rockets
 * react only to monsters, calling Hit on regular ones and Kill on special ones.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
    /// <summary>
    /// Selects which collision branch applies in OnTriggerEnter2D.
    /// </summary>
    public bool Enemy;
    public GameObject ExplosionPrefab;
    public float MaxSpeed = 30.0f;
    private float CurrentSpeed = 5.0f;
    private Vector3 _screenSize;

    private void Start()
    {
        // World position of the top-right screen corner; its y serves as the upper bound and its
        // negation as the lower bound in Update.
        this._screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)); // this is done exactly once at the beginning for efficiency
    }

    // Update is called once per frame
    void Update()
    {
        if (this.GetComponentInChildren<SpriteRenderer>().bounds.max.y < -this._screenSize.y || this.GetComponentInChildren<SpriteRenderer>().bounds.min.y > this._screenSize.y)
        {
            DestroyObject(this.gameObject);
        }

        // Speed starts at 5 and gains 5 per second, so with the default MaxSpeed of 30 it reaches
        // the cap after five seconds.
        this.CurrentSpeed += Time.deltaTime * 5.0f;
        this.CurrentSpeed = Mathf.Clamp(this.CurrentSpeed, 0.0f, this.MaxSpeed);

        // Direction follows transform.up, so the rocket's rotation decides whether it climbs or
        // falls.
        this.transform.position += this.transform.up * Time.deltaTime * this.CurrentSpeed;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        GameObject otherGo = other.gameObject;

        if (this.Enemy)
        {
            if (otherGo.GetComponent<InvaderBloc>())
            {
                GameObject explosion = Instantiate(this.ExplosionPrefab);
                explosion.transform.localPosition = this.transform.position;
                explosion.GetComponent<Explosion>().Enemy = true;
                // Enemy explosions are flagged Enemy and capped at radius 0.6, the same settings
                // used for the pet and ground hits below.
                explosion.GetComponent<Explosion>().MaxRadius = 0.6f;
                Destroy(this.gameObject);
            }
            if (otherGo.GetComponent<InvaderBloc>() || otherGo.GetComponent<InvaderPet>() || otherGo.GetComponent<InvaderGround>())
                Pelnerix.OMG.Audio.AudioManager.Play("event:/GAME/Invader/GAM_Invader_MobExplode");
            if (otherGo.GetComponent<InvaderPet>())
            {
                GameObject explosion = Instantiate(this.ExplosionPrefab);
                explosion.transform.localPosition = this.transform.position;
                explosion.GetComponent<Explosion>().Enemy = true;
                explosion.GetComponent<Explosion>().MaxRadius = 0.6f;
                Destroy(this.gameObject);
            }

            if (otherGo.GetComponent<InvaderGround>())
            {
                GameObject explosion = Instantiate(this.ExplosionPrefab);
                explosion.transform.localPosition = this.transform.position;
                explosion.GetComponent<Explosion>().Enemy = true;
                explosion.GetComponent<Explosion>().MaxRadius = 0.6f;
                Destroy(this.gameObject);
            }
        }
        else if (otherGo.GetComponent<InvaderMonster>() || otherGo.GetComponent<InvaderMonsterSpecial>())
        {
            GameObject explosion = Instantiate(this.ExplosionPrefab);
            // Player hits spawn the explosion one world unit above the rocket.
            explosion.transform.localPosition = this.transform.position + Vector3.up;

            if (other.GetComponent<InvaderMonster>())
            {
                other.GetComponent<InvaderMonster>().Hit();
            }

            if (other.GetComponent<InvaderMonsterSpecial>())
            {
                other.GetComponent<InvaderMonsterSpecial>().Kill();
            }

            Destroy(this.gameObject);
        }
    }
}
