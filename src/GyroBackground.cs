/*
 * Drives parallax on four background layers. Each frame, a sideways velocity made of gyro rotation
 * rate y plus 3.33 × accelerometer x shifts each layer by its own factor. Each layer is also
 * pulled toward x = 0 by a Lerp with deltaTime. The move is applied only if all four layers would
 * still cover the screen.
 */
using UnityEngine;

public class GyroBackground : MonoBehaviour {
    public GameObject Layer01;
    public GameObject Layer02;
    public GameObject Layer03;
    public GameObject Layer04;

    public SpriteRenderer Background01;
    public SpriteRenderer Background02;
    public SpriteRenderer Background03;
    public SpriteRenderer Background04;

    float _screenHeight;
    float _screenWidth;


    /// <summary>
    /// The first layer moves against the others, and the fourth moves fastest.
    /// </summary>
    const float Delta01 = -0.015f;
    const float Delta02 = 0.015f;
    const float Delta03 = 0.03f;
    const float Delta04 = 0.045f;

    void Awake() {
        Input.gyro.enabled = true;

        // An orthographic view is twice its size tall, and the width follows the screen's aspect
        // ratio.
        _screenHeight = Camera.main.orthographicSize * 2;
        _screenWidth = _screenHeight / Screen.height * Screen.width;
    }

    void Update() {
        float velocity = 0;

        velocity = Input.gyro.rotationRate.y;
        velocity += Input.acceleration.x * 3.33f;

        float width01 = Background01.bounds.size.x;
        float width02 = Background02.bounds.size.x;
        float width03 = Background03.bounds.size.x;
        float width04 = Background04.bounds.size.x;

        Vector3 position01 = Layer01.transform.position;
        Vector3 position02 = Layer02.transform.position;
        Vector3 position03 = Layer03.transform.position;
        Vector3 position04 = Layer04.transform.position;
        float deltaTime = Time.deltaTime;

        // For example, with x = 0.2, velocity 2 and deltaTime 0.02, layer 4 moves to 0.2 + 0.09 =
        // 0.29, and the Lerp gives 0.29 × 0.98 = 0.2842.
        float posX01 = Mathf.Lerp(position01.x + velocity * Delta01, 0, deltaTime);
        float posX02 = Mathf.Lerp(position02.x + velocity * Delta02, 0, deltaTime);
        float posX03 = Mathf.Lerp(position03.x + velocity * Delta03, 0, deltaTime);
        float posX04 = Mathf.Lerp(position04.x + velocity * Delta04, 0, deltaTime);


        // A layer covers the view while |x| plus half the screen width stays within its own half
        // width. Any layer failing this cancels the frame for all four, so the layers move
        // together or not at all.
        if (Mathf.Abs(posX01) + _screenWidth * 0.5f > width01 * 0.5f) {
            return; //Temps que le background ne remplis pas le fond on desative le velocity
        }

        if (Mathf.Abs(posX02) + _screenWidth * 0.5f > width02 * 0.5f) {
            return;
        }

        if (Mathf.Abs(posX03) + _screenWidth * 0.5f > width03 * 0.5f) {
            return;
        }

        if (Mathf.Abs(posX04) + _screenWidth * 0.5f > width04 * 0.5f) {
            return;
        }

        Layer01.transform.position = new Vector3(posX01, position01.y, position01.z);
        Layer02.transform.position = new Vector3(posX02, position02.y, position02.z);
        Layer03.transform.position = new Vector3(posX03, position03.y, position03.z);
        Layer04.transform.position = new Vector3(posX04, position04.y, position04.z);
    }
}
