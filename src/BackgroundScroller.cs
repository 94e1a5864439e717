/*
 * Bobs the object up and down around its starting position on a cosine wave of its own accumulated
 * time.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class BackgroundScroller : MonoBehaviour
{
    public float Amplitude;
    public float Frequency;
    public bool UseShooterDT = true;

    float m_lifeTime;
    Vector3 m_basePosition;

    void Start()
    {
        m_basePosition = transform.position;
    }

    void Update()
    {
        m_lifeTime += Time.deltaTime * (UseShooterDT ? ShooterBoard.Instance.GetLocalDT() : 1.0f);
        // At zero lifetime the cosine is 1, so the object starts Amplitude above its base.
        transform.position = m_basePosition + Mathf.Cos(Frequency * m_lifeTime) * Amplitude * Vector3.up;
    }
}
