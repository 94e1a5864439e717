/*
 * Registers itself with Tutos under Key on Start and reports its viewport position halved, so a
 * point at screen center (0.5, 0.5) returns (0.25, 0.25).
 */
using UnityEngine;

public class TutoElement : MonoBehaviour {

    public string Key;

	// Use this for initialization
	void Start () {
        Tutos.Instance.AddTutoElement(Key, this);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public Vector2 GetPositionForShader()
    {
        var pos = transform.position;
        var viewportPoint = Camera.main.WorldToViewportPoint(new Vector3(pos.x, pos.y, 0));
        Debug.Log("Element pos = " + viewportPoint);
        Debug.Log("Element pos2 = " + new Vector2(viewportPoint.x / 2, viewportPoint.y/ 2)); 
        return new Vector2(viewportPoint.x / 2, viewportPoint.y / 2);
    }
}
