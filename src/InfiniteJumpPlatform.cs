using DG.Tweening;
using UnityEngine;

/// <summary>
/// A pooled platform of the infinite jump. The pet bounces on it: higher on a BigJump platform;
/// a Fragile platform breaks under it; a Moving platform slides from side to side.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(InfiniteJumpBoardObject))]
public class InfiniteJumpPlatform : MonoBehaviour
{
    public const float BigJumpFactor = 1.6f;

    public InfinitePlatformType Type;
    public SpriteRenderer Visual;

    private void OnEnable()
    {
        GetComponent<BoxCollider2D>().enabled = true;
        GetComponent<InfiniteJumpBoardObject>().Moving = Type == InfinitePlatformType.Moving;
        Visual.DOKill();
        Color color = Visual.color;
        color.a = 1f;
        Visual.color = color;
    }

    /// <summary>
    /// The pet landed here; returns the factor of its jump.
    /// </summary>
    public float OnBounce()
    {
        if(Type == InfinitePlatformType.Fragile)
        {
            GetComponent<BoxCollider2D>().enabled = false;
            Visual.DOFade(0f, 0.3f);
        }

        return Type == InfinitePlatformType.BigJump ? BigJumpFactor : 1f;
    }
}
