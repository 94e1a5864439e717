/*
 * Animates a waiting indicator by cycling ComputingFeedback through zero to three dots every 0.3
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopOverlay : MonoBehaviour
{

    public Text ComputingFeedback;
    float m_timer = 0;
    int m_pointCout = 3;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        m_timer -= Time.deltaTime;

        if (m_timer < 0)
        {
            m_timer = 0.3f;
            // Starting from 3, the first frame wraps to 0 (empty text), then one, two and three ".
            // " pairs follow.
            m_pointCout++;
            if (m_pointCout > 3)
                m_pointCout = 0;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < m_pointCout; i++)
            {
                sb.Append(". ");
            }
            ComputingFeedback.text = sb.ToString();
        }
    }
}
