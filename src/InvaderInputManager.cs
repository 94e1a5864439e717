/*
 * Moves the pet sideways toward the first touch while the round runs, and plays the pet's
 * entrance. The pet only moves once ForceInvaderStart has marked it Started.
 */
using UnityEngine;
using System.Collections;

public class InvaderInputManager : MonoBehaviour
{
    public Vector3 MoveSpeed = new Vector3(0.2f, 0, 0);

    void Update()
    {
        bool gameStarted = CommonMiniGameHandler.Instance.GameStarted;
        bool gameOver = CommonMiniGameHandler.Instance.IsGameOver();
        if (!gameStarted || gameOver)
        {
            return;
        }

        ProcessTouchDeviceInput();
    }

    void ProcessTouchDeviceInput()
    {
        // Called with zero every frame, so the pet gets a Move call even when there is no touch.
        MovePet(Vector3.zero);
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase != TouchPhase.Canceled)
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(touch.position);
                float x = pos.x - InvaderPet.Instance.transform.position.x;
                // Within half a unit of the pet's x nothing moves, which stops the pet from
                // jittering under the finger. Outside it the pet goes 10 units per second.
                if (x > 0.5)
                {
                    MovePet(new Vector3(10, 0, 0) * Time.deltaTime);
                }
                else if (x < -0.5)
                {
                    MovePet(new Vector3(-10, 0, 0) * Time.deltaTime);
                }
            }
        }
    }

    void ProcessEditorInput()
    {
        MovePet(Vector3.zero);
        if (Input.GetKey(KeyCode.LeftArrow))
        {
            MovePet(new Vector3(-10, 0, 0) * Time.deltaTime);
        }

        if (Input.GetKey(KeyCode.RightArrow))
        {
            MovePet(new Vector3(10, 0, 0) * Time.deltaTime);
        }
    }

    public void MovePet(Vector3 direction)
    {
        if (!InvaderPet.Instance.Started)
            return;

        InvaderPet.Instance.Move(direction);
    }

    /// <summary>
    /// Over two seconds the pet slides from its reset x toward x = 0 with a Back ease-out, which
    /// briefly overshoots.
    /// </summary>
    public IEnumerator ForceInvaderStart()
    {
        InvaderPet invaderPet = InvaderPet.Instance;
        invaderPet.ResetPosition();

        float time = 0;
        var initPos = invaderPet.transform.position;
        while (time < 2f)
        {
            time += Time.deltaTime;
            float fctor = (float)Back.EaseOut(time, 0, 1, 2);
            // x = initPos.x × (1 − factor): at factor 0 it is the start, at 1 it is 0.
            invaderPet.transform.position = new Vector3(initPos.x - (initPos.x) * fctor, initPos.y, initPos.z);
            yield return new WaitForEndOfFrame();
        }

        InvaderPet.Instance.Started = true;
    }
}
