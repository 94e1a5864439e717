using UnityEngine;

public class InfiniteJumpFan : MonoBehaviour
{

    public float RotationSpeed;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Spins about z at RotationSpeed degrees per second, building on the current angle.
        transform.rotation = Quaternion.Euler(0, 0, transform.rotation.eulerAngles.z + RotationSpeed * Time.deltaTime);
    }
}
