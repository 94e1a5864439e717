/*
 * Steers a monster around a circle each frame, turning in a randomly chosen direction, and pauses
 * while it follows another monster.
 */
using UnityEngine;

[RequireComponent(typeof(ShooterMonster))]
public class MonsterCircle : MonoBehaviour
{
    bool _clockWize = false;
    float _timer = 0;
    float _speed = 5f;

    ShooterMonster _shooterMonster;

    void Start()
    {
        _shooterMonster = GetComponent<ShooterMonster>();
        _clockWize = Random.Range(0, 2) > 0;
    }

    void Update()
    {
        if (_shooterMonster.FollowedMonster != null)
            return;

        float x = Mathf.Cos(_timer) * 10f;
        float y = Mathf.Sin(_timer) * 10f;

        _timer += (_clockWize ? -Time.deltaTime : Time.deltaTime) * _speed;

        // The step is a fixed 0.1 per frame while the angle turns 5 radians per second, so one
        // loop takes about 1.26 seconds.
        transform.position += new Vector3(x, y, 0) * 0.01f;
    }
}
