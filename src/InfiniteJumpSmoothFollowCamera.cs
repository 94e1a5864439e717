using UnityEngine;

/// <summary>
/// Camera rig of the infinite jump: it follows the pet upward only, smoothly, and carries the
/// main camera with it.
/// </summary>
public class InfiniteJumpSmoothFollowCamera : MonoBehaviour
{
    public float Smoothness = 5f;

    private void LateUpdate()
    {
        InfiniteJumpPet pet = InfiniteJumpPet.Instance;
        if(pet == null || !pet.gameObject.activeInHierarchy)
        {
            return;
        }

        Vector3 position = transform.position;
        float targetY = pet.transform.position.y;
        if(targetY > position.y)
        {
            position.y = Mathf.Lerp(position.y, targetY, Mathf.Clamp01(Time.deltaTime * Smoothness));
            transform.position = position;
        }

        Camera mainCamera = Camera.main;
        if(mainCamera != null && mainCamera.transform != transform)
        {
            Vector3 cameraPosition = mainCamera.transform.position;
            mainCamera.transform.position = new Vector3(cameraPosition.x, position.y, cameraPosition.z);
        }
    }
}
