using UnityEngine;

/// <summary>
/// One arkanoid brick (tagged "ArkanoidBloc"). The ball striking it takes a life point; the
/// game handler removes it and scores it when none is left.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class ArkanoidBloc : MonoBehaviour
{
    public int LifePoint = 1;

    private void OnCollisionEnter2D(Collision2D col)
    {
        if(col.gameObject.GetComponent<ArkanoidBall>() == null)
        {
            return;
        }

        LifePoint--;
        ArkanoidGameHandler.Instance.OnBlocHit(this);
    }
}
