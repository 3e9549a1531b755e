/*
 * Destroys its GameObject on Awake when the current device generation is listed in destroyIf. That
 * generation comes only from a static value that SetupFaker copies from fakeInEditor. The first
 * instance with a set fakeInEditor fixes the value for all instances, and later ones only log a
 * warning.
 */
using UnityEngine;

public class DeviceCheck : MonoBehaviour {

    protected DeviceGeneration generation;
    // which generations to remove on awake
    public DeviceGeneration[] destroyIf = new DeviceGeneration[] {
        DeviceGeneration.iPhone,
        DeviceGeneration.iPhone3G,
        DeviceGeneration.iPhone3GS,
        DeviceGeneration.iPodTouch1Gen,
        DeviceGeneration.iPodTouch2Gen,
        DeviceGeneration.iPodTouch3Gen,
        DeviceGeneration.iPodTouch4Gen,
        DeviceGeneration.iPad1Gen
    };
    public DeviceGeneration fakeInEditor = DeviceGeneration.iNotSet;
    protected static DeviceGeneration staticFake = DeviceGeneration.iNotSet;

    void Awake() {
        SetupFaker();
        generation = GetGeneration();
        Debug.Log("Current gen " + generation);
        foreach (DeviceGeneration gen in destroyIf) {
            Debug.Log(" check against " + gen);
            if (gen == generation) {
                Debug.Log(" destroy!");
                Destroy(gameObject);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the shared static value; while none is set it is iNotSet, which the default
    /// destroyIf list doesn't contain, so nothing is destroyed.
    /// </summary>
    private DeviceGeneration GetGeneration() {
        return staticFake;
    }

    void SetupFaker() {
        if (fakeInEditor != DeviceGeneration.iNotSet) {
            if (staticFake == DeviceGeneration.iNotSet) {
                staticFake = fakeInEditor;
            } else {
                Debug.LogWarning("Setting DeviceGeneration faker to " + fakeInEditor + " failed. Already set to " + staticFake);
            }
        }
    }
}
