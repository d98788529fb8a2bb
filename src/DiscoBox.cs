/*
 * Clones a row of lights from three templates and pulses each light's intensity in time with BPM.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiscoBox : MonoBehaviour {
    public Vector3 boxMarch = new Vector3(4.0f, 0.0f, 0.0f);
    public Vector3 boxSideStep = new Vector3(0, 0.0f, 1.0f);
    public int NumberOfLights = 30;
    public float BPM = 119.0f;
    public Light Light1;
    public Light Light2;
    public Light Light3;

    private List<Light> ourLights;

    // Use this for initialization
    void Start () {
        Light[] lights = { Light1, Light2, Light3 };
        ourLights = new List<Light>();

		for (int i = 0; i < NumberOfLights; ++i)
        {
            // Lights step along boxMarch and alternate sides: (i%2)*2-1 gives -1 for even i and +1
            // for odd i.
            ourLights.Add(Instantiate(lights[i % 3], transform.TransformPoint(boxMarch*i + boxSideStep*((i%2)*2-1)), Quaternion.identity, transform));
        }
	}

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < NumberOfLights; ++i)
        {
            // The phase completes one cycle per beat, and each light leads the previous one by one
            // radian; intensity ranges from 0 to 600.
            ourLights[i].intensity = 300.0f * (1.0f + Mathf.Sin(i + Time.time*Mathf.PI * BPM/30.0f));
        }
    }
}
