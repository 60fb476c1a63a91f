// Stand-in for the Unity engine (UnityEngine.AudioSource): records clip, volume, play state and position; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		float _time, _since; bool _playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		// What was asked of this source, in order ("Play clip", "PlayOneShot clip 0.5", "Pause", "Stop"), for hosts and tests.
		public readonly List<string> Calls = new List<string>();

		float Elapsed => _playing ? (Time.realtimeSinceStartup - _since) * pitch : 0f;
		public bool isPlaying
		{
			get
			{
				if (_playing && clip != null && !loop && clip.length > 0f && _time + Elapsed >= clip.length) { _playing = false; _time = 0f; }
				return _playing;
			}
		}
		public float time
		{
			get { if (!isPlaying) return _time; float t = _time + Elapsed; return clip != null && clip.length > 0f ? t % clip.length : t; }
			set { _time = value < 0f ? 0f : value; _since = Time.realtimeSinceStartup; }
		}

		string ClipName(AudioClip c) => c != null ? c.name : "(none)";
		public void Play() { if (!_playing) _since = Time.realtimeSinceStartup; _playing = clip != null; Calls.Add("Play " + ClipName(clip)); }
		public void Pause() { if (_playing) { _time = time; _playing = false; } Calls.Add("Pause"); }
		public void Stop() { _playing = false; _time = 0f; Calls.Add("Stop"); }
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
		public void PlayOneShot(AudioClip clip, float volumeScale) { Calls.Add("PlayOneShot " + ClipName(clip) + " " + volumeScale.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
	}
}
