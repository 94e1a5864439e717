/*
 * Spins the two cloud layers backward forever at constant speed, one turn per 240 s and one per
 * 960 s; Rotate turns the planet a fifth of a circle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GardenPlanet : MonoBehaviour
{
    public Image Planet;
    public Image CloudBig;
    public Image CloudSmall;

    void Awake()
    {
        CloudBig.rectTransform.DORotate(Vector3.back * 360, 240, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
        CloudSmall.rectTransform.DORotate(Vector3.back * 360, 960, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);
    }

    public void Rotate()
    {
        // LocalAxisAdd adds 72° to the current angle, so five calls bring the planet back to where
        // it started; InOutBack overshoots briefly at both ends.
        Planet.rectTransform.DORotate(Vector3.forward * 72, 1f, RotateMode.LocalAxisAdd).SetEase(Ease.InOutBack);
    }
}
