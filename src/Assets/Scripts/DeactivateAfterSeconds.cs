using UnityEngine;
using System.Collections;

public class DeactivateAfterSeconds : MonoBehaviour {
    public float duration;

    public IEnumerator Countdown() {
        yield return new WaitForSeconds(duration);
        gameObject.SetActiveRecursively(false);
    }
}
