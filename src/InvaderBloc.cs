using Pelnerix.OMG.Audio;
using UnityEngine;

/// <summary>
/// One defence block. Each hit wears it (its sprite fades); it is destroyed when its life points
/// are used up. Count is the number of live blocks.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class InvaderBloc : MonoBehaviour
{
    public static int Count;

    public int LifePoint = 3;
    public SpriteRenderer Visual;

    private int _life;
    private bool _counted;

    private void Start()
    {
        _life = LifePoint;
        _counted = true;
        Count++;
    }

    public void OnHit()
    {
        _life--;
        AudioManager.Play("event:/GAME/Invader/GAM_Invader_WallHit");
        if(_life <= 0)
        {
            Destroy(gameObject);
            return;
        }

        Color color = Visual.color;
        color.a = (float) _life / LifePoint;
        Visual.color = color;
    }

    private void OnDestroy()
    {
        if(_counted)
        {
            Count--;
        }
    }
}
