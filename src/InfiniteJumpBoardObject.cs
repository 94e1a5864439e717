/*
 * Drives any object placed on the jump board. Each frame it reports the object once it has fallen
 * far enough below the camera, bounces it between the screen edges when Moving is set and, for
 * coins, pulls it toward the pet while a magnet is active. The board manager assigns SmoothCam and
 * OnObjectDisappear after creating the object.
 */
using System;
using UnityEngine;

public class InfiniteJumpBoardObject : MonoBehaviour
{
    public JumpObjectType Type;
    public bool Moving;

    [HideInInspector]
    public InfiniteJumpSmoothFollowCamera SmoothCam;

    Collider2D _Collider;
    Vector3 _screenSize;
    Vector3 _screenSizeWP;
    float xSize;
    float YPosition;

    /// <summary>
    /// Stays null unless a caller assigns it, and then the object is never reported. It is called
    /// every frame while the condition holds, so the handler has to end that, for example by
    /// deactivating the object.
    /// </summary>
    public Action<GameObject> OnObjectDisappear;
    public float MoveSpeed = 1.5f;
    private float m_lifeTime;
    private Vector3 _direction = Vector3.right;

    void Start()
    {
        _screenSize = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        _screenSizeWP = Camera.main.ScreenToViewportPoint(new Vector3(Screen.width, Screen.height, 0));
        _Collider = GetComponent<BoxCollider2D>();
        xSize = _Collider.bounds.size.x;
        YPosition = transform.position.y;
    }

    void Update()
    {
        Vector3 _cameraMax = Camera.main.WorldToViewportPoint(SmoothCam.transform.position);
        Vector3 _boundMax = Camera.main.WorldToViewportPoint(_Collider.bounds.max);

        // In viewport units, this triggers when the camera is more than three quarters of a screen
        // above the collider's top.
        if (_cameraMax.y > _boundMax.y + _screenSizeWP.y * 0.75f && OnObjectDisappear != null)
        {
            OnObjectDisappear(this.gameObject);
        }

        if (Moving)
        {
            // Turns around when the collider's edge passes either screen side, so the object
            // travels back and forth at MoveSpeed units per second.
            if (transform.position.x - _Collider.bounds.extents.x < -_screenSize.x)
            {
                _direction = Vector3.right;
            }
            else if (transform.position.x + _Collider.bounds.extents.x > _screenSize.x)
            {
                _direction = Vector3.left;
            }
            transform.position += _direction * Time.deltaTime * MoveSpeed;
        }

        if(Type == JumpObjectType.COIN && InfiniteJumpPet.Instance.MagnetTime > 0)
        {
            Vector3 petDirection = (InfiniteJumpPet.Instance.transform.position - transform.position);
            // Coins within 10 units move toward the pet at 5 units per second; a zero distance is
            // skipped so normalizing never gets a zero vector.
            if(petDirection.magnitude < 10 && petDirection.magnitude > 0)
            {
                transform.position += petDirection.normalized * 5f * Time.deltaTime;
            }    
        }
    }
}
