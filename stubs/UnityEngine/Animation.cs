// Stand-in for Unity's legacy Animation: named clips with lengths that play and stop as time passes; nothing moves.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length = 1f;
		internal List<AnimationEvent> events = new List<AnimationEvent>();
		public AnimationClip() { name = "clip"; }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
		public void AddEvent(AnimationEvent e) { events.Add(e); }
	}

	public class AnimationState
	{
		internal bool playing;
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float time;
		public float speed = 1f;
		public bool enabled { get { return playing; } set { playing = value; } }
		public float length { get { return clip.length; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;

		public AnimationState this[string name] { get { return states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
		public int GetClipCount() { return states.Count; }
		public void AddClip(AnimationClip clip, string newName)
		{
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { clip = clip, name = newName });
			if (this.clip == null) this.clip = clip;
		}
		AnimationState Default { get { return clip == null ? null : states.FirstOrDefault(s => s.clip == clip) ?? Added(clip); } }
		AnimationState Added(AnimationClip c) { AddClip(c, c.name); return this[c.name]; }

		public bool isPlaying { get { return states.Any(s => s.playing); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.playing; }
		public bool Play() { return Start(Default); }
		public bool Play(string name) { return Start(this[name]); }
		bool Start(AnimationState s)
		{
			if (s == null) return false;
			foreach (AnimationState other in states) other.playing = false;
			s.playing = true;
			s.time = 0;
			return true;
		}
		public void Stop() { foreach (AnimationState s in states) { s.playing = false; s.time = 0; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.playing = false; s.time = 0; } }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0; }
		/// <summary>
		/// Sample does nothing in this stub, whereas Unity's applies the current animation states
		/// to the object.
		/// </summary>
		public void Sample() { }

		internal override void Wake() { base.Wake(); if (playAutomatically && clip != null) Play(); }
		internal override void Tick() { Advance(Time.deltaTime); }
		// Moves the playing states on by dt, firing the clips' events on the way (to the object and its parents); a clip stops at its end.
		internal void Advance(float dt)
		{
			if (!enabled) return;
			foreach (AnimationState s in states.ToArray())
			{
				if (!s.playing) continue;
				float from = s.time;
				s.time += dt * s.speed;
				foreach (AnimationEvent e in s.clip.events)
					if (e.time >= from && e.time < s.time) gameObject.SendMessageUpwards(e.functionName, null);
				if (s.time >= s.length && s.playing) { s.playing = false; s.time = 0; }
			}
		}
	}
}
