/*
 * A shooter monster that keeps turning to face the pet. On each shootTimer tick it fires a burst
 * of three bullets a quarter second apart, and it halts while a followed monster is set.
 */
using UnityEngine;
using System.Collections;

public class ShooterMonsterSniper : ShooterMonster
{
    public float shootTimer = 1f;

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

        Vector3 dir = transform.position - ShooterPet.Instance.transform.position;
        float angle = Vector3.Angle(dir, Vector3.up);
        // Vector3.Angle is unsigned, from 0 to 180, so the sign of the x offset picks which way to
        // turn about z.
        angle *= Mathf.Sign(-dir.x);// this will make sure direction remains
        transform.rotation = Quaternion.Euler( new Vector3(0,0, angle) );

        m_curentShootTimer -= dt;
        if (m_curentShootTimer < 0)
        {
            m_curentShootTimer = shootTimer;
            Shoot();
        }
    }

    public override void Shoot()
    {
        StartCoroutine(ShootCoroutine());
    }

    private IEnumerator ShootCoroutine()
    {
        // The burst runs as a coroutine on this component. With a 1 second timer, shots leave at
        // 0, 0.25 and 0.5 s before the next burst begins.
        for (int i = 0; i < 3; i++)
        {
            ShootBullet(-transform.forward);
            yield return new WaitForSeconds(0.25f);
        }
    }

    private void ShootBullet(Vector3 direction)
    {
        GameObject newBullet = GameObject.Instantiate(ShooterGameHandler.Instance.EnemyBulletPrefab, transform.position, transform.rotation);
        // The rotation above lines the monster's up axis with the pet-to-monster line. Its negated
        // up therefore sends the bullet toward the pet.
        newBullet.transform.up = -this.gameObject.transform.up;
        newBullet.SetActive(true);
    }
}
