/*
 * A shooter monster that does not move itself and fires once per shootTimer seconds through Shoot.
 */
using UnityEngine;

public class MonsterStatic : ShooterMonster
{
    public float shootTimer = 1f;
    private Vector3 _screenSize;


    private float m_curentShootTimer;

    public override void Initialise()
    {
        base.Initialise();
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
    }

    public override void Advance(float dt)
    {
        m_curentShootTimer -= dt;
        // The timer starts at 0, so the first shot comes on the first Advance with a positive dt.
        if (m_curentShootTimer < 0)
        {
            m_curentShootTimer = shootTimer;
            Shoot();
        }
    }
}
