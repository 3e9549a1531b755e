/*
 * On Awake, parents this object to the main camera at local position (0, 0, 100).
 */
using UnityEngine;

public class AttachBackgroundToMainCam : MonoBehaviour
{
    void Awake()
    {
        Camera cam = Camera.mainCamera;
        if (cam != null)
        {
            transform.parent = cam.transform;
            transform.localPosition = new Vector3(0, 0, 100);
        }
    }
}
