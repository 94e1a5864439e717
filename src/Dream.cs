using System.Collections;
using UnityEngine;

/// <summary>
/// The sleeping pet's dream bubble: for a few seconds it shows what the pet may grow into.
/// Hidden the rest of the time.
/// </summary>
public class Dream : MonoBehaviour
{
    public SpriteRenderer DreamRenderer;
    public float DreamDuration = 3f;

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void SetSprite(PetType petType, LocalEvolution evolution)
    {
        DreamRenderer.sprite = BetterPetSpriteUtils.EvolutionSprite(petType.Id, (int) evolution.AgeType, (int) evolution.EvolutionType);
        gameObject.SetActive(true);
        StartCoroutine(HideLater());
    }

    private IEnumerator HideLater()
    {
        yield return new WaitForSeconds(DreamDuration);
        gameObject.SetActive(false);
    }
}
