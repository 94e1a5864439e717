/*
 * Second boss: a sniper that, after more than five shots, becomes invulnerable, shows a marker at
 * a random upper-screen spot for 2.5 seconds and then jumps there. While the marker is shown it is
 * turned each frame to line up with the pet, and the boss keeps attacking during the move only if
 * UpdateWhileMove is set.
 */
using System.Collections;
using Pelnerix.OMG.Audio;
using UnityEngine;
using UnityEngine.Assertions;

public class ShooterBoss2 : ShooterMonsterSniper
{
    public bool UpdateWhileMove;
    public GameObject MoveImage;

    Vector3 _screenSize;

    bool m_diying = false;
    float m_dyingTime = 0.0f;
    int m_shootSinceMove = 0;
    Vector3 m_diePosition;
    Boss2States m_state;

    public override void Initialise()
    {
        MoveImage.SetActive(false);
        _life = lifePoint;

        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0f));

        m_state = Boss2States.NORMAL;

        base.Initialise();
    }

    public override void Advance(float dt)
    {
        // A dying boss neither aims, shoots nor starts a move.
        if (m_diying)
        {
            return;
        }

        if (m_state == Boss2States.MOVING)
        {
            // Turns the marker so its up axis points from the pet toward the marker: distance (1,
            // 1) gives 45 degrees, sign -1, and a -45 degree turn mapping up onto (0.71, 0.71).
            Vector3 distance = MoveImage.transform.position - ShooterPet.Instance.transform.position;
            float angle = Vector3.Angle(distance, Vector3.up);
            angle *= Mathf.Sign(-distance.x);
            MoveImage.transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));

            if (!UpdateWhileMove)
            {
                // Without UpdateWhileMove the boss stays upright and skips the base sniper update
                // for the whole move.
                transform.rotation = Quaternion.identity;
                return;
            }
        }

        base.Advance(dt);

        if (m_state == Boss2States.NORMAL && m_shootSinceMove > 5)
        {
            // Switching state before starting the coroutine keeps later frames from launching a
            // second move.
            m_state = Boss2States.MOVING;
            StartCoroutine(MoveCoroutine());
        }
    }

    IEnumerator MoveCoroutine()
    {
        IsInvulnerable = true;
        Shield.SetActive(true);
        Vector3 viewportPosition = Camera.main.WorldToViewportPoint(transform.position);

        Vector3 nextPosition = -Vector3.one;

        while (nextPosition.x < 0.1f || nextPosition.x > 0.9f ||
               Mathf.Abs(viewportPosition.x - nextPosition.x) < 0.05f)
        {
            // Starting from -1 forces this loop to run; x lands in viewport 0.1 to 0.9 and is
            // redrawn while within 0.05 of the current x.
            nextPosition.x = Random.value * 0.8f + 0.1f;
        }

        while (nextPosition.y < 0.1f || nextPosition.y > 0.9f ||
               Mathf.Abs(viewportPosition.y - nextPosition.y) < 0.05f)
        {
            // y always lands in 0.6 to 0.9, so only the 0.05 distance rule can cause a redraw.
            nextPosition.y = Random.value * 0.3f + 0.6f;
        }

        MoveImage.SetActive(true);

        Vector3 nextWorld = Camera.main.ViewportToWorldPoint(nextPosition);
        // The viewport z of -1 is discarded in favour of the boss's own depth.
        nextWorld.z = transform.position.z;
        MoveImage.transform.position = nextWorld;
        yield return new WaitForSeconds(2.5f);
        transform.position = MoveImage.transform.position;
        m_state = Boss2States.NORMAL;
        m_shootSinceMove = 0;
        MoveImage.SetActive(false);
        IsInvulnerable = false;
        Shield.SetActive(false);
    }

    public override void Shoot()
    {
        m_shootSinceMove++;
        base.Shoot();
    }

    protected override IEnumerator DeathAnimation()
    {
        AudioManager.Play("event:/GAME/Bulb-Attack/GAM_Bulb_BossExplode");
        m_diying = true;
        m_diePosition = transform.position;
        yield return new WaitForSeconds(2.1f);
    }
}
