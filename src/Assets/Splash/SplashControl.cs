/*
 * Fades a logo in from black to white and starts an optional downscale. It then holds for
 * timeShowingLogo and until the downscale reports Done, fades back towards black, and loads the
 * MainMenu scene.
 */
using UnityEngine;
using System.Collections;

public class SplashControl : MonoBehaviour {

	public MeshRenderer zoink;
	public float fadeTime = 0.7f;
	public float timeShowingLogo = 1.0f;
	public TextureDownScale downscaleRef;
	public Camera camera;

	void Start () {
		StartCoroutine(ShowSplash());
	}
	
	IEnumerator ShowSplash() {
		zoink.renderer.material.SetColor("_Color", Color.black);
		// With fadeTime 0.7, the colour is mid-grey about 0.35 s in. The loop stops before
		// reaching 1, so white is set explicitly afterwards.
		for(float time = 0 ; time < fadeTime ; time += Time.deltaTime)
		{
			yield return null;
			zoink.renderer.material.SetColor("_Color", Color.Lerp(Color.black, Color.white, time/fadeTime));
		}
		zoink.renderer.material.SetColor("_Color", Color.white);
		
		if (downscaleRef != null)
		{
			downscaleRef.StartDownscale();
		}
		else{
			Debug.Log("Ref not present.");
		}
		yield return new WaitForSeconds(timeShowingLogo);
		
		// With no downscaleRef, this wait is skipped.
		while(downscaleRef != null && !downscaleRef.Done)
			yield return null;
		
		for(float time = 0 ; time < fadeTime ; time += Time.deltaTime)
		{
			yield return null;
			zoink.renderer.material.SetColor("_Color", Color.Lerp(Color.black, Color.white, 1.0f - time/fadeTime));
		}
		
		Application.LoadLevel("MainMenu");
	}
}
