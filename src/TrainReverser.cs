/*
 * Moves the object along motion on a power curve of a local clock that runs at rate speed, so a
 * negative speed runs the move backwards.
 */
using UnityEngine;

public class TrainReverser : MonoBehaviour {
    public Vector3 motion;
    public float speed = 1.0f;
    public float startTime = 2.0f;
    public float accel = 1.5f;
    public float speedMul = 2.0f;

    private Vector3 startPosition;
    private float localTime;
    
	// Use this for initialization
	void Start () {
        localTime = Time.timeSinceLevelLoad - startTime;
        startPosition = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        localTime += speed*Time.deltaTime;

        // The clock begins startTime seconds behind the level clock, and this guard keeps Pow off
        // negative bases. For example, localTime 4, accel 1.5 and speedMul 2 give 16 * motion.
        if (localTime > 0.0f)
            transform.localPosition = startPosition + motion * Mathf.Pow(localTime, accel) * speedMul;
    }
}
