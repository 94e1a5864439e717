/*
 * Moves a shooter monster sideways toward the pet, re-aiming once per second. It stays still while
 * its ShooterMonster has a followed monster.
 */
using UnityEngine;

[RequireComponent(typeof(ShooterMonster))]
public class MonsterMagnet : MonoBehaviour
{
    private float _directionDuration = 1;
    private Vector3 _direction;
    private float _directionCheckTimer;

    private float _speed = 5;

    private ShooterMonster _shooterMonster;

    void Start()
    {
        _shooterMonster = GetComponent<ShooterMonster>();
        UpdateDirection();
    }

    void Update()
    {
        if (_shooterMonster.FollowedMonster != null) return;

        if (_directionCheckTimer <= 0)
            UpdateDirection();

        transform.position += _direction * Time.deltaTime * _speed;

        _directionCheckTimer -= Time.deltaTime;
    }

    private void UpdateDirection()
    {
        // With no pet, the timer is not reset, so the aim is retried every frame. Until it
        // succeeds the direction stays zero.
        if (ShooterPet.Instance == null) return;

        _direction = (ShooterPet.Instance.transform.position - transform.position).normalized;
        // Only the horizontal part of the unit direction is kept, doubled. With _speed 5 the
        // monster drifts at up to 10 units per second along x, whatever the vertical gap.
        _direction = new Vector3(_direction.x * 2, 0, 0);
        _directionCheckTimer = _directionDuration;
    }
}
