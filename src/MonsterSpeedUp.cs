using UnityEngine;
using DG.Tweening;
[RequireComponent(typeof(ShooterMonster))]
public class MonsterSpeedUp : MonoBehaviour
{
    private float _duration = 3f;
    private float _time;
    private ShooterMonster _shooterMonster;

    void Start()
    {
        _shooterMonster = GetComponent<ShooterMonster>();
    }

    void Update()
    {
        if (_shooterMonster.FollowedMonster != null) return;

        // Exponential ease-in from 0 to 1 over _duration seconds, so the fall starts near still
        // and reaches 5 units per second at 3 s, then keeps it.
        double ratio = Expo.EaseIn(Mathf.Min(_time, _duration), 0, 1, _duration);
        _time += Time.deltaTime;
        transform.position += Vector3.down * (float)(Time.deltaTime * ratio * 5);
    }
}
