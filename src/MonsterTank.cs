/*
 * A shooter monster that slides along x toward the pet at a capped speed and fires a three-bullet
 * spread on a fixed timer. Both stop while a followed monster is set.
 */
using UnityEngine;

public class MonsterTank : ShooterMonster
{
    public float shootTimer = 1f;
    public float FollowSpeed = 3.0f;
    private Vector3 _screenSize;

    private float m_curentShootTimer;

    public override void Initialise()
    {
        base.Initialise();
    }

    public override void Advance(float dt)
    {
        base.Advance(dt);

        if (FollowedMonster != null)
            return;

        if (FollowSpeed > 0)
        {
            Vector3 newPos = transform.position;

            // Clamping the gap to plus or minus FollowSpeed*dt caps movement at 3 units per second
            // by default without overshooting. For example, a gap of 0.02 with dt 0.016 allows up
            // to 0.048, so the monster moves exactly 0.02.
            float movement = Mathf.Clamp(ShooterPet.Instance.transform.position.x - newPos.x, -FollowSpeed * dt, FollowSpeed * dt);
            newPos.x += movement;
            transform.position = newPos;
        }

        m_curentShootTimer -= dt;
        if (m_curentShootTimer < 0)
        {
            m_curentShootTimer = shootTimer;
            Shoot();
        }
    }

    public override void Shoot()
    {
        // Setting transform.up keeps only the direction, so the side bullets fly about 27 degrees
        // either side of straight down.
        ShootBullet((Vector3.down + Vector3.right / 2));
        ShootBullet((Vector3.down - Vector3.right / 2));
        ShootBullet(Vector3.down);
    }

    private void ShootBullet(Vector3 direction)
    {
        GameObject newBullet = GameObject.Instantiate(ShooterGameHandler.Instance.EnemyBulletPrefab);
        newBullet.transform.position = transform.position;
        newBullet.transform.up = direction;
        newBullet.SetActive(true);
    }
}
