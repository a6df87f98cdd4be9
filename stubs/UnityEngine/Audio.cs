// Stand-in for the Unity engine: audio sources, clips, mixers, groups and snapshots keeping their values; no sound.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public float spatialBlend;
		public bool bypassEffects;
		public bool bypassReverbZones;
		public AudioMixerGroup outputAudioMixerGroup;

		bool _playing;
		float _started;

		public bool isPlaying
		{
			get
			{
				if (_playing && !loop && clip != null && clip.length > 0f && Time.unscaledTime - _started >= clip.length / Mathf.Abs(pitch)) _playing = false;
				return _playing;
			}
		}

		// The playback position in the clip; a looping clip starts over at its end.
		public float time
		{
			get
			{
				if (!isPlaying) return 0f;
				float t = (Time.unscaledTime - _started) * Mathf.Abs(pitch);
				return loop && clip.length > 0f ? Mathf.Repeat(t, clip.length) : t;
			}
		}

		public void Play()
		{
			_playing = clip != null;
			_started = Time.unscaledTime;
		}

		public void Stop()
		{
			_playing = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			lastOneShot = clip;
		}

		// Stand-in: the last clip played with PlayOneShot, for the host and tests to see.
		public AudioClip lastOneShot { get; private set; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> _params = new Dictionary<string, float>();
		internal readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

		// Stand-in: the snapshot last transitioned to.
		public AudioMixerSnapshot currentSnapshot { get; internal set; }

		public bool SetFloat(string name, float value)
		{
			_params[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return _params.TryGetValue(name, out value);
		}

		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			List<AudioMixerGroup> found = new List<AudioMixerGroup>();
			foreach (AudioMixerGroup g in groups)
			{
				if (string.IsNullOrEmpty(subPath) || g.path.IndexOf(subPath, System.StringComparison.OrdinalIgnoreCase) >= 0) found.Add(g);
			}
			return found.ToArray();
		}
	}

	public class AudioMixerGroup : Object
	{
		internal string path = "";

		AudioMixerGroup() { }

		// Stand-in: a group of the mixer, by its path below Master (e.g. "Sound" or "Master/Sound").
		public AudioMixerGroup(AudioMixer mixer, string path)
		{
			this.path = path;
			name = path.Substring(path.LastIndexOf('/') + 1);
			if (mixer != null) mixer.groups.Add(this);
		}
	}

	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; private set; }

		AudioMixerSnapshot() { }

		// Stand-in: a snapshot of the mixer, by name.
		public AudioMixerSnapshot(AudioMixer mixer, string name)
		{
			audioMixer = mixer;
			this.name = name;
		}

		public void TransitionTo(float timeToReach)
		{
			if (audioMixer != null) audioMixer.currentSnapshot = this;
		}
	}
}
