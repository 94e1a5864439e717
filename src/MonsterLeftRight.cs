/*
 * Enemy that patrols horizontally between the screen edges and fires on a fixed interval, driven
 * by Advance with the caller's time step; it stops moving and shooting while following another
 * monster.
 */
using UnityEngine;

public class MonsterLeftRight : ShooterMonster
{
    Vector3 _screenSize;

    public float shootTimer = 1f;
    float m_curentShootTimer;

    public override void Initialise()
    {
        base.Initialise();
        // World position of the screen's top-right corner; its x, and its negation, serve as the
        // right and left bounds.
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));
    }

    public override void Advance(float dt)
    {
        base.Advance(dt);

        if (FollowedMonster != null)
            return;

        if (_screenSize.x < GetComponent<BoxCollider2D>().bounds.max.x)
        {
            DirectionChanged(Vector3.left);
        }

        if (-_screenSize.x > GetComponent<BoxCollider2D>().bounds.min.x)
        {
            DirectionChanged(Vector3.right);
        }

        transform.position += Direction.x * Speed.x * dt * Vector3.right + Direction.y * Speed.y * dt * Vector3.up;

        // The countdown starts at zero, so the first Advance fires at once; afterwards it fires
        // every shootTimer seconds of dt.
        m_curentShootTimer -= dt;
        if (m_curentShootTimer < 0.0f)
        {
            m_curentShootTimer = shootTimer;

            Shoot();
        }
    }

    void DirectionChanged(Vector3 direction)
    {
        Direction.x = direction.x;
        if (OnChangeDirection != null)
            OnChangeDirection(this);
    }
}
