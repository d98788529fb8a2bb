/*
 * Builds a tunnel of numRows rings of 32 panels each. Every frame it sets each panel at radius
 * offEdge times a blow-out factor that grows row by row once AsplodeStart is positive.
 */
using UnityEngine;

public class TunnelLayout : MonoBehaviour {
    public GameObject panel;
    public int numRows = 120;
    public float offEdge;

    // Panel slide params
    public float AsplodeStart = -1.0f;
    public float AsplodeSpeed = 1.0f;

    private GameObject[][] panels = null;

    void Start () {
        panels = new GameObject[numRows][];
        for (int i = 0; i < numRows; ++i)
        {
            panels[i] = new GameObject[32];
            for (int j = 0; j < 32; ++j)
            {
                // Thirty-two steps of 11.25 degrees make a full ring, and odd rows shift half a
                // step to stagger the panels.
                Quaternion panelRotation = Quaternion.Euler(90.0f, (j + (i % 2) / 2.0f) * 180.0f / 16.0f, 0.0f);
                panels[i][j] = Instantiate(panel,
                    (transform.rotation * panelRotation) * (new Vector3(0.0f, offEdge, 2 * i)),
                    transform.rotation * panelRotation, transform);
            }
        }
	}

    // Update is called once per frame
    void Update() {
        for (int i = 0; i < panels.Length; ++i)
            for (int j = 0; j < 32; ++j)
            {
                GameObject go = panels[i][j];
                float offAmt = 1.0f;
                if (AsplodeStart > 0.0f)
                    offAmt = Mathf.Max(1.0f, ((Time.timeSinceLevelLoad - AsplodeStart - i / 2.0f) * AsplodeSpeed));

                go.transform.localPosition = go.transform.localRotation * (new Vector3(0.0f, offEdge * offAmt, 2 * i));
            }
    }
}
