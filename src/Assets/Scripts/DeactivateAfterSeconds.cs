/*
 * Deactivates its GameObject and all children duration seconds after each time it is enabled.
 */
using UnityEngine;
using System.Collections;

public class DeactivateAfterSeconds : MonoBehaviour {
    public float duration;

    void OnEnable() {
        StartCoroutine(Countdown());
    }

    public IEnumerator Countdown() {
        yield return new WaitForSeconds(duration);
        gameObject.SetActiveRecursively(false);
    }
}
