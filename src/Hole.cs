using Assets.Scripts.game.miniGames.WhacAMole;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// One hole of the whac-a-mole board and its mole. Its collider sits on layer 10, the layer the
/// touch raycast of WamInputManager looks at.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class Hole : MonoBehaviour
{
    private const int HoleLayer = 10;

    public Mole MyMole;

    private void Awake()
    {
        gameObject.layer = HoleLayer;
    }

    public void SpawnMole(MoleType type, float outDuration)
    {
        MyMole.GoOut(type, outDuration);
    }

    /// <summary>
    /// Puts the mole back in at once: flat, without sprites, and free for the next spawn.
    /// </summary>
    public void HideMole()
    {
        MyMole.StopAllCoroutines();
        MyMole.transform.DOKill();
        MyMole.transform.localScale = new Vector3(1f, 0f, 1f);
        MyMole.Render.gameObject.SetActive(false);
        MyMole.Bomb.gameObject.SetActive(false);
        MyMole.State = MoleState.Hidden;
    }

    public bool IsHittable()
    {
        return MyMole.Hittalbe();
    }

    public void Tap()
    {
        MyMole.Tap();
    }
}
