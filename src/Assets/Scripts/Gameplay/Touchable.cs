using UnityEngine;

// Base of everything that takes touches from the InputHandler; the base does nothing with them.
public class Touchable : MonoBehaviour {

	public virtual void OnTouchBegin(InputHandler.TouchInfo info) {}

	public virtual void OnTouchMove(InputHandler.TouchInfo info) {}

	public virtual void OnTouchEnd(InputHandler.TouchInfo info) {}

	public virtual void SliceInto(InputHandler.TouchInfo info, bool skipAllTheChecking = false) {}
}
