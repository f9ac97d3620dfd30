// Stand-in for Unity's AudioSource (tracks play/stop and volume; no sound) and UnityEngine.Audio.AudioMixer
// (stores the exposed parameters the code sets).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool playing;
		public float volume { get; set; } = 1f;
		// A source on an inactive object or a disabled source is not playing.
		public bool isPlaying => playing && isActiveAndEnabled;
		public void Play()
		{
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			playing = true;
		}
		public void Stop() => playing = false;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
		public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
	}
}
