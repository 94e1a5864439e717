/*
 * A single instance turns a touch that begins on a pet-layer collider into Egg.OnTouch. Only the
 * first touch is read, and touches over UI are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EggInputManager : MonoBehaviour {
    public static EggInputManager Instance;
    private bool _hit;

    private void Awake() {
        // A second instance destroys its own object and leaves the first in place.
        if (Instance != null) {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Update() {
        ProcessTouchDeviceInput();
    }

    private void ProcessTouchDeviceInput() {
        if (Input.touchCount <= 0)
            return;
        var over = EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        if (over)
            return;
        Vector3 position = Input.GetTouch(0).position;
        Touch currentTouch = Input.GetTouch(0);
        // A zero-direction raycast tests only the world point under the finger.
        RaycastHit2D targetObject =
            Physics2D.Raycast(Camera.main.ScreenToWorldPoint(position), Vector2.zero, Mathf.Infinity, PetConstants.PetLayerMask);
        switch (currentTouch.phase) {
            case TouchPhase.Began:
                if (targetObject.collider == null)
                    break;
                // The hit object must carry an Egg component, or the GetComponent call returns
                // null.
                onEggHit(targetObject.collider.gameObject);
                break;
        }
    }

    private void ProcessEditorInput() {
        Vector3 mousePos = Input.mousePosition;
        RaycastHit2D targetObject = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(mousePos), Vector2.zero);

        if (Input.GetMouseButtonDown(0)) {
            if (targetObject.collider == null || targetObject.collider.tag != "Egg")
                return;
            onEggHit(targetObject.collider.gameObject);
        }
    }

    private void onEggHit(GameObject egg) {
        egg.GetComponent<Egg>().OnTouch();
    }
}
