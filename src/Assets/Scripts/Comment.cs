/*
 * Holds a free-text note that can be attached to any GameObject in the editor.
 */
using UnityEngine;

public class Comment : MonoBehaviour {
    public string comment = string.Empty;
}
