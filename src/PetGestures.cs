/*
 * Routes TouchScript gestures on the pet to pet reactions and to PetDesireManager. Horizontal
 * flicks slap, upward flicks jump, a long press starts a caress that ends on release or a second
 * finger, taps touch the pet and a pinch zooms the main camera toward the pet. Handlers are
 * attached in OnEnable and removed in OnDisable, so any path that disables the component or its
 * object, including Activate and ScaleEnd, also stops gesture input.
 */
using System;
using DG.Tweening;
using TouchScript.Gestures;
using UnityEngine;

public class PetGestures : MonoBehaviour
{
    public static PetGestures Instance;
    
    public TransformGesture ScaleGesture;
    public FlickGesture JumpGesture;
    public FlickGesture SlapGesture;
    public LongPressGesture CaressStartGesture;
    public ReleaseGesture CaressEndGesture;
    public TapGesture TapGesture;

    /// <summary>
    /// Product of every pinch delta since the last ScaleEnd; 1 means no zoom.
    /// </summary>
    private float _scaleAcc = 1;
    private bool _caress;
    
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }
    
    private void OnEnable()
    {
        ScaleGesture.Transformed += Scale;
        ScaleGesture.TransformCompleted += ScaleEnd;
        
        SlapGesture.Flicked += Slap;
        JumpGesture.Flicked += Jump;
        CaressStartGesture.LongPressed += CaressStarted;
        CaressEndGesture.Released += CaressEnded;
        TapGesture.Tapped += Tapped;
    }
    
    private void OnDisable()
    {
        ScaleGesture.Transformed -= Scale;
        ScaleGesture.TransformCompleted -= ScaleEnd;

        SlapGesture.Flicked -= Slap;
        JumpGesture.Flicked -= Jump;
        CaressStartGesture.LongPressed -= CaressStarted;
        CaressEndGesture.Released -= CaressEnded;
        TapGesture.Tapped -= Tapped;
    }

    /// <summary>
    /// Number of pending deactivation requests; gestures run only at zero.
    /// </summary>
    private int _disablingCount;
    
    /// <summary>
    /// Counts nested requests: two Activate(false) calls need two Activate(true) calls before
    /// gestures return, and extra activations clamp at zero instead of banking credit.
    /// </summary>
    public void Activate(bool activate)
    {
        if (activate)
        {
            _disablingCount--;
        }
        else
        {
            _disablingCount++;
        }

        if (_disablingCount < 0)
        {
            _disablingCount = 0;
        }
        
        Debug.Log("Gesture activation count = " + _disablingCount);
        gameObject.SetActive(_disablingCount <= 0);
        PooManager.Instance.EnableGesture(_disablingCount <= 0);
    }

    private void Update()
    {
        // If two fingers are detected
        // Then end caress
        if (Input.touchCount <= 1)
            return;
        
        CaressEnded(null, null);
    }

    private void Scale(object sender, EventArgs e)
    {
        Vector3 petPosition = Pet.Instance.transform.position;

        _scaleAcc *= ScaleGesture.DeltaScale;
        
        // Lerp clamps its factor to 0..1, so the zoom only follows accumulated scale between 1 and
        // 2: at 1.5 the camera sits halfway to the pet and the orthographic size is 4.
        float newCamPositionX = Mathf.Lerp(0f, petPosition.x, _scaleAcc - 1);
        float newCamPositionY = Mathf.Lerp(0f, petPosition.y + 2f, _scaleAcc - 1);

        Camera.main.transform.position = new Vector3(newCamPositionX, newCamPositionY, Camera.main.transform.position.z);
        Camera.main.orthographicSize = Mathf.Lerp(5f, 3f, _scaleAcc - 1);
    }
    
    private void ScaleEnd(object sender, EventArgs e)
    {
        // Setting enabled to false runs OnDisable, so gestures are ignored during the half-second
        // return tween; the callbacks re-enable them and reset the accumulated scale.
        enabled = false;
        DOTween.Sequence()
            .Insert(0, Camera.main.transform.DOMove(new Vector3(0, 0, Camera.main.transform.position.z), .5f))
            .Insert(0, Camera.main.DOOrthoSize(5f, .5f))
            .InsertCallback(.5f, () =>
            {
                enabled = true;
            })
            .InsertCallback(.5f, () =>
            {
                _scaleAcc = 1;
            })
            .Play();
    }
    
    private void Slap(object sender, EventArgs e)
    {
        float xVelocity = SlapGesture.ScreenFlickVector.x;
        float yVelocity = SlapGesture.ScreenFlickVector.y;
        // Only flicks more horizontal than vertical count as slaps, and the sign of x is passed on
        // as the slap direction.
        if (Mathf.Abs(yVelocity) > Mathf.Abs(xVelocity))
            return;

        Pet.Instance.OnSlap(xVelocity > 0);
        PetDesireManager.Instance.OnPetSlap();
    }

    private void Jump(object sender, EventArgs e)
    {
        float xVelocity = JumpGesture.ScreenFlickVector.x;
        float yVelocity = JumpGesture.ScreenFlickVector.y;
        // Only mostly vertical, upward flicks make the pet jump; downward ones are ignored.
        if (Mathf.Abs(xVelocity) > Mathf.Abs(yVelocity))
            return;
        
        if (yVelocity > 0)
        {
            Pet.Instance.OnJump();
        }
    }

    private void CaressStarted(object sender, System.EventArgs e)
    {
        _caress = true;
        Pet.Instance.OnCaress(true);
        PetDesireManager.Instance.OnPetCaress();
    }

    private void CaressEnded(object sender, System.EventArgs e)
    {
        // Guards against repeated ends, since Update calls this every frame while two or more
        // fingers touch.
        if (!_caress)
            return;

        _caress = false;
        Pet.Instance.OnCaress(false);
    }

    private static void Tapped(object sender, EventArgs e)
    {
        Pet.Instance.OnTouch();
    }
}
