/*
 * Bursts enemy bullets that reach the ground trigger; the player's bullets and other colliders are
 * ignored.
 */
using UnityEngine;

public class InvaderGround : MonoBehaviour
{

    void OnTriggerEnter2D(Collider2D other)
    {
        GameObject otherGameObject = other.gameObject;
        InvaderBullet invaderBullet = otherGameObject.GetComponent<InvaderBullet>();
        if (invaderBullet != null && invaderBullet.Enemy)
        {
            invaderBullet.Burst();
        }
    }
}
