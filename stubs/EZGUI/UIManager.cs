// Stand-in for EZ GUI's UIManager, the scene's input manager: only its blockInput switch.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	static UIManager current;
	public bool blockInput;
	public static UIManager instance
	{
		get
		{
			if (!current) current = (UIManager)FindObjectOfType(typeof(UIManager)) ?? new GameObject("UIManager").AddComponent<UIManager>();
			return current;
		}
	}
}
