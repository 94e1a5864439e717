using DG.Tweening;
using UnityEngine;

/// <summary>
/// A trait-gain feedback: particles with the trait's face fly from the pet to the evolution
/// gauge, then the effect removes itself.
/// </summary>
public class EvolutionFeedbackFX : MonoBehaviour
{
    public ParticleSystem Particles;
    public SpriteRenderer Icon;
    public float FlightDuration = 1f;

    public int Count { get; private set; }

    public void Play(int count, Vector3 destination, Sprite sprite)
    {
        Count = count;
        Icon.sprite = sprite;
        Particles.Play();
        transform.DOMove(destination, FlightDuration).OnComplete(() => Destroy(gameObject));
    }
}
