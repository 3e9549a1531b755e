using UnityEngine;

// Plays the object's animation in real time, so that it runs while Time.timeScale is 0.
public class RealTimeAnimation : MonoBehaviour {

	AnimationState state;
	float startTime;
	bool playing;

	public void AnimStart()
	{
		if (!animation || !animation.clip)
			return;
		state = animation[animation.clip.name];
		startTime = Time.realtimeSinceStartup;
		playing = true;
		Sample(0);
	}

	void Update()
	{
		if (!playing)
			return;
		float t = Time.realtimeSinceStartup - startTime;
		if (t >= state.length && state.wrapMode != WrapMode.Loop)
		{
			t = state.length;
			playing = false;
		}
		Sample(t);
	}

	void Sample(float t)
	{
		state.enabled = true;
		state.time = t;
		animation.Sample();
		state.enabled = false;
	}
}
