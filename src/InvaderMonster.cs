/*
 * One grid monster: it grows in on spawn, fires its weapon type when the handler picks it, and
 * takes damage from the player's bullets. Stealth monsters cycle a shield that blocks hits. At
 * zero life points Kill notifies the handler, may drop a bonus and destroys itself.
 */
using System.Collections;
using Pelnerix.OMG.Audio;
using DG.Tweening;
using UnityEngine;
using GAF.Core;
using Random = UnityEngine.Random;

public class InvaderMonster : MonoBehaviour
{
    public int Score;
    public int X;
    public int Y;
    public GameObject Visual;
    public GameObjectPooler BulletObjectPooler;
    public GameObject RocketPrefab;
    public GameObject LaserPrefab;
    public GameObject BombPrefab;
    public GameObject Shield;
    public GameObject explosionFX;
    public InvaderWeapons Weapon;
    public int LifePoint;
    public bool GiveBonus;

    public bool Stealth;

    public float _alphaTime;
    public int CoinGiven = 1;
    private bool m_killed = false;
    private bool m_isInvulnerable = false;
    GAFBakedMovieClip m_gafObject;

    /// <summary>
    /// Row-major index: with 8 per line, X = 3 and Y = 2 give 19.
    /// </summary>
    public int PositionIndex { get { return X + Y * InvaderGameHandler.Instance.MonsterLineLenght; } }

    void Start()
    {
        if (Shield)
        {
            Shield.SetActive(false);
        }
        Vector3 scale = transform.localScale;
        transform.localScale = Vector3.zero;                
        // Scales from zero to the prefab's scale over one second.
        transform.DOScale(scale, 1);

        m_gafObject = GetComponentInChildren<GAFBakedMovieClip>();
    }

    void Update()
    {
        if (Stealth)
        {
            // The shield is up while |cos t| ≥ 0.6, about 1.85 s of every π s.
            float alpha = Mathf.Abs(Mathf.Cos(_alphaTime));
            _alphaTime += Time.deltaTime;
            Shield.SetActive(alpha >= 0.6f);
            m_isInvulnerable = alpha >= 0.6f;
        }
    }

    public void Shoot()
    {
        // A monster in its kill sequence never fires.
        if (m_killed)
        {
            return;
        }

        switch (Weapon)
        {
            case InvaderWeapons.None:
                AudioManager.Play("event:/GAME/Invader/GAM_Invader_MobShoot");
                // Plain bullets come from the shared pool; rockets and lasers are new instances.
                // Each shot starts one unit below the monster, pointing down.
                GameObject bullet = BulletObjectPooler.GetPooledObject();

                InvaderBullet bulletComponent = bullet.GetComponentInChildren<InvaderBullet>();
                bulletComponent.Enemy = true;

                bullet.transform.localPosition = transform.position + new Vector3(0, -1, 0);
                bullet.transform.up = Vector3.down;
                bullet.SetActive(true);

                break;
            case InvaderWeapons.RocketLauncher:
                GameObject rocket = Instantiate(RocketPrefab);
                rocket.GetComponent<Rocket>().Enemy = true;
                rocket.GetComponent<Rocket>().MaxSpeed = 3;
                rocket.transform.localPosition = transform.position + new Vector3(0, -1, 0);
                rocket.transform.up = Vector3.down;
                rocket.SetActive(true);
                break;
            case InvaderWeapons.Laser:
                GameObject laser = Instantiate(LaserPrefab);
                laser.GetComponent<Laser>().Enemy = true;
                laser.transform.up = Vector3.down;
                laser.transform.position = transform.position + new Vector3(0, -1, 0);
                break;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        GameObject otherGameObject = other.gameObject;
        InvaderBullet invaderBullet = otherGameObject.GetComponent<InvaderBullet>();
        if (invaderBullet != null && !invaderBullet.Enemy)
        {
            // Hide
            otherGameObject.SetActive(false);
            Hit();
        }
    }

    public void Hit()
    {
        // No damage once the game is over, once killed, or while the shield or post-hit window is up.
        if (InvaderGameHandler.Instance.IsGameOver())
        {
            return;
        }

        if (m_isInvulnerable || m_killed)
        {
            return;
        }

        LifePoint--;
        if (LifePoint <= 0)
        {
            // The last life point starts the kill; any other hit plays the flash.
            StartCoroutine(Kill());
        }
        else
        {
            StartCoroutine(HitCoroutine());
        }
    }

    IEnumerator HitCoroutine()
    {
        // After the freeze the monster stays invulnerable for 0.15 s: a 0.05 s white flash, then
        // 0.1 s more.
        yield return FreezeTime();
        m_isInvulnerable = true;
        m_gafObject.setColorAndOffset(Color.white, new Vector4(1f, 1f, 1f, 0f));
        yield return new WaitForSeconds(0.05f);
        m_gafObject.setColorAndOffset(Color.white, Vector4.zero);

        yield return new WaitForSeconds(0.1f);
        m_isInvulnerable = false;

    }
    
    /// <summary>
    /// Time.timeScale is 0 for 0.02 real seconds, then set to 1.
    /// </summary>
    IEnumerator FreezeTime()
    {
        float timeScale = 1;
        Time.timeScale = 0;
        yield return new WaitForSecondsRealtime(0.02f);
        Time.timeScale = timeScale;
    }

    public IEnumerator Kill()
    {
        AudioManager.Play("event:/GAME/Invader/GAM_Invader_MobExplode");
        // Set before the freeze so hits and shots during it are ignored.
        m_killed = true;
        yield return FreezeTime();
        InvaderGameHandler.Instance.OnMonsterKilled(this);
        if (GiveBonus)
        {
            GameObject go = InvaderGameHandler.Instance.GetBonus();
            go.transform.position = transform.position;
        }

        Instantiate(explosionFX, transform.position, Quaternion.identity);
        Destroy(gameObject);
    }
}
