/*
 * Shrinks the button to scaleOnPress times its Start scale on press, and restores it on release,
 * tap or when the pointer moves off.
 */
using UnityEngine;

public class ButtonEffect : MonoBehaviour
{
	
	[SerializeField] private UIButton3D button;
	[SerializeField] private float scaleOnPress = 0.8f;
	
	private Vector3 normalScale;
	private Vector3 pressedScale;
	
	// Use this for initialization
	void Start ()
	{
		if(button == null)
		{	
			button = GetComponent<UIButton3D>();	
		}

		if(button)
		{
			// If no button is found, no delegate is registered and the scale never changes.
			button.AddInputDelegate(InputCheck);
			normalScale = button.transform.localScale;
			// For example, a scale of (1,1,1) with scaleOnPress 0.8 gives (0.8,0.8,0.8).
			pressedScale = normalScale * scaleOnPress;
		}
	}
	private void InputCheck(ref POINTER_INFO ptr)
	{
		switch(ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.PRESS:
			transform.localScale = pressedScale;
			break;
		case POINTER_INFO.INPUT_EVENT.RELEASE:
		case POINTER_INFO.INPUT_EVENT.TAP:
		case POINTER_INFO.INPUT_EVENT.MOVE_OFF:
		case POINTER_INFO.INPUT_EVENT.RELEASE_OFF:
			transform.localScale = normalScale;
			break;
		}
	}
}
