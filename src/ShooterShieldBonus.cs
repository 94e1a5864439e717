/*
 * Handles a pet shield's breakup after a hit: a classic shield disappears half a second later,
 * while a freeze shield shows a chronometer and drives the board's time scale through a
 * four-second sequence.
 */
using UnityEngine;

public class ShooterShieldBonus : MonoBehaviour
{
    public ShieldType type;
    public GameObject UiChronometer;

    bool m_destroying;
    float m_localProgression = 0f;
    GameObject m_chronoGO;

    public void OnHit()
    {
        m_destroying = true;
        switch (type)
        {
            case ShieldType.CLASSIC:
                Destroy(gameObject, 0.5f);
                break;
            case ShieldType.FREEZE:
                // The chronometer is parented under the object named ShooterBoard.
                GameObject board = GameObject.Find("ShooterBoard");
                m_chronoGO = Instantiate(UiChronometer);
                m_chronoGO.transform.SetParent(board.transform);
                m_chronoGO.transform.localScale = Vector3.one;
                break;
        }
    }

    public void Update()
    {
        if (!m_destroying)
            return;

        switch (type)
        {
            case ShieldType.FREEZE:
                UpdateFreeze();
                break;
        }
    }

    void UpdateFreeze()
    {
        m_localProgression += Time.deltaTime;
        float t = m_localProgression;
        // Timeline passed to SetDT: 1 falling to 0.1 over the first 0.3 seconds, 0 until 2
        // seconds, then t minus 2 (1.5 at 3.5 seconds), and finally 1 when both objects are
        // destroyed at 4 seconds.
        if (t < 0.3f)
        {
            ShooterBoard.Instance.SetDT(1.0f - (3.0f * t));
        }
        else if (t >= 4.0f)
        {
            ShooterBoard.Instance.SetDT(1.0f);
            Destroy(m_chronoGO);
            Destroy(gameObject);
        }
        else if (t > 2.0f)
        {
            ShooterBoard.Instance.SetDT(t - 2.0f);
        }
        else
        {
            ShooterBoard.Instance.SetDT(0f);
        }
    }
}
