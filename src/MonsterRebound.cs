/*
 * Moves a shooter monster diagonally and turns it back at the left and right screen edges. Its
 * speed is scaled per axis by the game handler's current speed, and it freezes while a followed
 * monster is set.
 */
using UnityEngine;
[RequireComponent(typeof(ShooterMonster))]
public class MonsterRebound : MonoBehaviour
{
    private Vector3 _direction;
    private Vector3 _screenSize;

    private ShooterMonster _shooterMonster;

    void Start()
    {
        _shooterMonster = GetComponent<ShooterMonster>();
        _direction = (Random.Range(0, 2) > 0) ? Vector3.left : Vector3.right;
        _direction += (Random.Range(0, 2) > 0) ? Vector3.up : Vector3.down;
        // This is the top-right screen corner in world space. The left edge is tested below as its
        // negated x.
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
    }

    void Update()
    {
        if (_shooterMonster.FollowedMonster != null) return;

        // Past the right edge the monster heads left with a fresh random up or down. The test
        // repeats every frame until the sprite is back inside, so the vertical choice may be
        // re-rolled several times.
        if (_screenSize.x < GetComponent<SpriteRenderer>().bounds.max.x)
        {
            _direction = Vector3.left;
            _direction += Random.Range(0, 2) > 0 ? Vector3.up : Vector3.down;
        }

        if (-_screenSize.x > GetComponent<SpriteRenderer>().bounds.min.x)
        {
            _direction = Vector3.right;
            _direction += Random.Range(0, 2) > 0 ? Vector3.up : Vector3.down;
        }

        transform.position += new Vector3(_direction.x * ShooterGameHandler.Instance.CurrentSpeed.x, _direction.y * ShooterGameHandler.Instance.CurrentSpeed.y, _direction.z * ShooterGameHandler.Instance.CurrentSpeed.z) * 10 * Time.deltaTime;
    }
}
