// The iOS device generations that DeviceCheck can tell apart.
public enum DeviceGeneration {
	iNotSet,
	iPhone,
	iPhone3G,
	iPhone3GS,
	iPodTouch1Gen,
	iPodTouch2Gen,
	iPodTouch3Gen,
	iPodTouch4Gen,
	iPad1Gen
}
