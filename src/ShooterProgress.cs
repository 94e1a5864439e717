/*
 * Shows wave progress for wave indexes within CheckPoints. It activates the bar, tweens the fill
 * to id/5 over 2 s and slides the pet marker to that checkpoint's local x in 1.5 s.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShooterProgress : MonoBehaviour
{
    public List<GameObject> CheckPoints;

    public GameObject Pet;
    public GameObject BossRoot;

    public Image FillImage;

    public void AdvanceToWave(int id)
    {
        if (id >= CheckPoints.Count) return;
        gameObject.SetActive(true);
        // The fill divides by a fixed 5 rather than the checkpoint count, so wave 3 fills 60%.
        DOTween.Sequence().Append(FillImage.DOFillAmount(1.0f * id / 5, 2)).Play();
        DOTween.Sequence().Append(Pet.transform.DOLocalMoveX(CheckPoints[id].transform.localPosition.x, 1.5f)).Play();
    }
}
