/*
 * Bobs a camera along Direction once per beat and rolls it up to 20 degrees about that axis once
 * every four beats.
 */
using UnityEngine;

public class PulseCamera : MonoBehaviour {
    public Vector3 Direction = new Vector3(0.0f, 0.0f, 1.0f);
    public float BPM = 120;
    public GameObject cameraToMove;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        float phase = Time.time * Mathf.PI * BPM / 30.0f;
        cameraToMove.transform.localPosition = Direction * Mathf.Cos(phase);
        cameraToMove.transform.localRotation = Quaternion.AngleAxis(20.0f *Mathf.Sin(phase/4.0f), Direction);
    }
}
