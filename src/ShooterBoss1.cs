/*
 * First boss: a left-right patroller whose shot fires one or three downward bullets and which,
 * once dying, stops patrolling and shakes in place.
 */
using System.Collections;
using Pelnerix.OMG.Audio;
using UnityEngine;

public class ShooterBoss1 : MonsterLeftRight
{
    public bool MultiShoot = false;

    bool m_diying = false;
    float m_dyingTime = 0.0f;
    Vector3 m_diePosition;

    public override void Initialise()
    {
        // Health comes from lifePoint before the base setup runs.
        _life = this.lifePoint;
        base.Initialise();
    }

    public override void Advance(float dt)
    {
        if (!m_diying)
        {
            base.Advance(dt);
        }
        else
        {
            m_dyingTime += dt;
            // Shakes 0.1 units left and right around the death position, one cycle about every
            // 0.31 seconds.
            transform.position = m_diePosition + 0.1f * new Vector3(Mathf.Sin((m_dyingTime * 20.0f)), 0, 0);
        }
    }

    public override void Shoot()
    {
        if (MultiShoot)
        {
            // Side bullets spawn 1 unit left or right and half a unit above the boss; the centre
            // one, offset down by 1, spawns at the boss's own position.
            ShootBullet(Vector3.down, Vector3.right - 0.5f * Vector3.up);
            ShootBullet(Vector3.down, -Vector3.right - 0.5f * Vector3.up);
        }

        ShootBullet(Vector3.down, -Vector3.up);
    }

    void ShootBullet(Vector3 direction, Vector3 offset)
    {
        var bullet = Instantiate(ShooterGameHandler.Instance.EnemyBulletPrefab);

        bullet.transform.position = transform.position + new Vector3(0, 1, 0) + offset;

        bullet.transform.up = direction;
        bullet.SetActive(true);
    }

    protected override IEnumerator DeathAnimation()
    {
        AudioManager.Play("event:/GAME/Bulb-Attack/GAM_Bulb_BossExplode");
        m_diying = true;
        m_diePosition = this.transform.position;
        yield return new WaitForSeconds(2.1f);
    }
}
