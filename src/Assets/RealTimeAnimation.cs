using UnityEngine;

// Plays the object's current animation (or its default one) in real time, so that it runs while Time.timeScale is 0,
// and stops it at its end.
public class RealTimeAnimation : MonoBehaviour {

	AnimationState state;
	float speed;
	float startTime;
	bool playing;

	public void AnimStart()
	{
		if (!animation)
			return;
		if (playing)
			state.speed = speed;
		state = null;
		foreach (AnimationState s in animation)
		{
			if (s.enabled)
				state = s;
		}
		if (state == null && animation.clip)
		{
			animation.Play(animation.clip.name);
			state = animation[animation.clip.name];
		}
		if (state == null)
			return;
		speed = state.speed;
		state.speed = 0;
		state.time = 0;
		startTime = Time.realtimeSinceStartup;
		playing = true;
	}

	void Update()
	{
		if (!playing)
			return;
		float t = (Time.realtimeSinceStartup - startTime) * speed;
		if (!state.enabled || t >= state.length)
		{
			playing = false;
			state.speed = speed;
			animation.Stop(state.name);
			return;
		}
		state.time = t;
		animation.Sample();
	}
}
