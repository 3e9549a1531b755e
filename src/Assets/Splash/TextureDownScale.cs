using UnityEngine;
using System.Collections;

// Halves the game's large textures, one a frame, until they fit the device's largest size.
public class TextureDownScale : MonoBehaviour {

	public Texture2D[] textures;
	public int maxSize = 1024;

	public bool Done { get; private set; }

	public void StartDownscale()
	{
		StartCoroutine(Downscale());
	}

	IEnumerator Downscale()
	{
		foreach (Texture2D t in textures)
		{
			while (t.width > maxSize || t.height > maxSize)
				t.Resize(Mathf.Max(t.width / 2, 1), Mathf.Max(t.height / 2, 1));
			yield return null;
		}
		Done = true;
	}
}
