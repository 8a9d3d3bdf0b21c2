/*
 * On each left click, draws and logs the world point one unit in front of m_cam under the mouse.
 */
using UnityEngine;

public class TestCamScreenPos : MonoBehaviour {
    public Camera m_cam;
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            Vector3 v = Input.mousePosition;
            // ScreenToWorldPoint reads z as the distance from the camera, so the point lies 1 unit
            // in front of it. The red line then runs 10 units along the camera's forward and stays
            // for 2 seconds.
            v.z = 1f;
            Vector3 p = m_cam.ScreenToWorldPoint(v);
            Debug.DrawLine(p, p + m_cam.transform.forward * 10f, Color.red, 2f);
            Debug.Log("Clicked wp: " + p.x + ", " + p.y);
        }

    }
}
