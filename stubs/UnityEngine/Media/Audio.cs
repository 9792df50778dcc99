// Stand-in for UnityEngine.AudioBehaviour, AudioSource and AudioClip (Unity engine, not available here): playback state only, no sound.
using System.Collections.Generic;

namespace UnityEngine {
	public class AudioBehaviour : Behaviour {
	}

	public class AudioSource : AudioBehaviour {
		public AudioClip clip;
		public float volume = 1;
		public float spatialBlend = 0;
		public float time = 0;
		public bool isPlaying { get; private set; }
		/// <summary>Clips started with PlayOneShot, in order.</summary>
		public readonly List<AudioClip> oneShots = new List<AudioClip>();

		public void Play() { isPlaying = true; time = 0; }

		public void Stop() { isPlaying = false; time = 0; }

		public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
	}

	public class AudioClip : Object {
	}
}
