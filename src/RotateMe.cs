using UnityEngine;

public class RotateMe : MonoBehaviour {
    public float xAngle, yAngle, zAngle;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Angles are applied per frame, so spin rate depends on frame rate.
        transform.Rotate(xAngle, yAngle, zAngle);
	}
}
