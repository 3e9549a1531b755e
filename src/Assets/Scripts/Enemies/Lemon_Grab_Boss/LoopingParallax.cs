/*
 * Scrolls this object vertically at speed units per second. Once it passes the view edge in its
 * direction of travel by more than margin, it jumps back by loopHeight.
 */
using UnityEngine;

public class LoopingParallax : MonoBehaviour
{
    public float loopHeight;
    public float speed;
    Camera cam;
    public float margin = 0;

    void Start()
    {
        cam = Camera.main;
    }

    void Update()
    {
        transform.position += new Vector3(0, speed, 0) * Time.deltaTime;
        // For example, with the camera at y 0, size 100 and margin 10, an upward-moving layer past
        // y 110 drops by loopHeight.
        if (transform.position.y > cam.transform.position.y + cam.orthographicSize + margin && speed > 0)
        {
            transform.position -= new Vector3(0, loopHeight, 0);
        }
        else if (transform.position.y < cam.transform.position.y - cam.orthographicSize - margin && speed < 0)
        {
            transform.position += new Vector3(0, loopHeight, 0);
        }

    }
}
