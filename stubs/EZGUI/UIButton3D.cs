// Stand-in for EZ GUI's UIButton3D and its pointer info: the input delegates are called when Host presses the button.
using System.Collections.Generic;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { PRESS, RELEASE, TAP, MOVE_OFF, RELEASE_OFF }
	public INPUT_EVENT evt;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public class UIButton3D : MonoBehaviour
{
	List<EZInputDelegate> inputDelegates = new List<EZInputDelegate>();

	public void AddInputDelegate(EZInputDelegate del) { inputDelegates.Add(del); }

	/// A tap on the button: press, then tap.
	internal void Tap()
	{
		foreach (POINTER_INFO.INPUT_EVENT e in new[] { POINTER_INFO.INPUT_EVENT.PRESS, POINTER_INFO.INPUT_EVENT.TAP })
		{
			POINTER_INFO ptr = new POINTER_INFO { evt = e };
			foreach (EZInputDelegate d in inputDelegates.ToArray()) d(ref ptr);
		}
	}
}
