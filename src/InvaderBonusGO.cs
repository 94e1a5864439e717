/*
 * A falling bonus pickup. It drops at 3 units per second and rescales with its height until the
 * bottom of its sprite reaches -3.05, then rests; touching the pet grants BonusType, spawns
 * destroyFX and removes the pickup.
 */
using UnityEngine;

public class InvaderBonusGO : MonoBehaviour
{
    public InvaderBonusType BonusType;
    
    public GameObject destroyFX;
    public Vector3 destroyFXOffset;
    
    private SpriteRenderer _sprite;
    private float _fallSpeed = 3f;

    void Start()
    {
        _sprite = GetComponentInChildren<SpriteRenderer>();
    }

    void Update()
    {
        if (_sprite.bounds.min.y > -3.05f)
        {
            transform.Translate(Vector3.down * Time.deltaTime * _fallSpeed);
            // Scale is 0.5 + 0.5 × |minY / 11.5|; for example, a bottom edge at -3.05 gives about
            // 0.63.
            var newScale = Mathf.Abs(_sprite.bounds.min.y / -11.5f) * 0.5f + 0.5f ;
            transform.localScale = new Vector3(newScale, newScale, 1);
        }

    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        GameObject otherGameObject = other.gameObject;
        if (otherGameObject.GetComponent<InvaderPet>())
        {
            InvaderPet.Instance.AddActiveBonus(BonusType);
            Instantiate(destroyFX, transform.position + destroyFXOffset, Quaternion.identity);
            Destroy(this.gameObject);
        }
    }
}
