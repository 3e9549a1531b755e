/*
 * Moves this layer by the camera's displacement since Start, scaled by layerScale, optionally
 * ignoring vertical movement.
 */
using UnityEngine;

public class Parallaxer : MonoBehaviour {
    public Camera camReference;
    public float layerScale;
    public bool discardY;
    private Vector3 camStartPos, layerStartPos;

    void Start()
    {
        camStartPos = camReference.transform.position;
        layerStartPos = transform.position;
    }

    void Update()
    {
        Vector3 camPos = camReference.transform.position;
        Vector3 diffPos = camPos - camStartPos;
        if(discardY)
        {
            diffPos.y = 0;
        }
        // For example, layerScale 0.5 and a camera move of (10,4) shift the layer by (5,2).
        transform.position = layerStartPos + diffPos * layerScale;
    }
}
