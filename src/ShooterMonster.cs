using System;
using System.Collections;
using DG.Tweening;
using Pelnerix.OMG.Audio;
using UnityEngine;

/// <summary>
/// Base of the shooter monsters. Its pattern advances it on the board's time. A monster that
/// follows another keeps its place behind it; one left alone moves by its own kind. The pet's
/// bullets take its life points unless it is invulnerable; at 0 it dies (score, combo, drops),
/// plays its death animation and is removed. Shoot fires one enemy bullet downward.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class ShooterMonster : MonoBehaviour
{
    [HideInInspector]
    public ShooterMonster FollowedMonster;
    public Vector3 Direction = Vector3.right;
    public Vector3 Speed = new Vector3(2f, 0f, 0f);
    public Action<ShooterMonster> OnChangeDirection;
    public GameObject Shield;
    public bool IsInvulnerable;
    public int lifePoint = 2;
    public int Score = 100;

    [HideInInspector]
    public ShooterPattern Pattern;

    protected int _life;

    private Vector3 _followOffset;
    private Vector3 _screenSize;

    public bool IsDead { get; private set; }

    public virtual void Initialise()
    {
        _life = lifePoint;
        IsDead = false;
        Shield.SetActive(IsInvulnerable);
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        if(FollowedMonster != null)
        {
            _followOffset = transform.position - FollowedMonster.transform.position;
        }
    }

    public virtual void Advance(float dt)
    {
        if(FollowedMonster != null)
        {
            if(FollowedMonster == null || FollowedMonster.IsDead)
            {
                // Left alone, it goes on by its own kind.
                FollowedMonster = null;
            }
            else
            {
                transform.position = FollowedMonster.transform.position + _followOffset;
            }
        }

        if(transform.position.y < -_screenSize.y - 2f && !IsDead)
        {
            // Gone past the pet: removed without score.
            IsDead = true;
            Remove();
        }
    }

    public virtual void Shoot()
    {
        GameObject bullet = Instantiate(ShooterGameHandler.Instance.EnemyBulletPrefab);
        bullet.transform.position = transform.position + Vector3.down;
        bullet.transform.up = Vector3.down;
        bullet.SetActive(true);
    }

    public void OnHit(int damage)
    {
        if(IsInvulnerable || IsDead)
        {
            return;
        }

        _life -= damage;
        AudioManager.Play("event:/GAME/Bulb-Attack/GAM_Bulb_MobHit");
        if(_life > 0)
        {
            return;
        }

        IsDead = true;
        ShooterGameHandler.Instance.OnMonsterKilled(this);
        StartCoroutine(Die());
    }

    private IEnumerator Die()
    {
        GetComponent<Collider2D>().enabled = false;
        yield return StartCoroutine(DeathAnimation());
        Remove();
    }

    protected virtual IEnumerator DeathAnimation()
    {
        AudioManager.Play("event:/GAME/Bulb-Attack/GAM_Bulb_MobExplode");
        transform.DOScale(0f, 0.2f);
        yield return new WaitForSeconds(0.2f);
    }

    private void Remove()
    {
        if(Pattern != null)
        {
            Pattern.OnMonsterRemoved(this);
        }

        Destroy(gameObject);
    }
}
