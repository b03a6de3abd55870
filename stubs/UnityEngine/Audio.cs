// Stand-in for the Unity engine (the host program): audio as data holders (nothing is heard) and WWW
// for file:/// URLs, done at once.
using System.IO;

namespace UnityEngine
{
	public enum AudioType { UNKNOWN = 0, OGGVORBIS = 14 }

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1;
		public bool loop { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	public class WWW
	{
		public WWW(string url)
		{
			this.url = url;
		}

		public string url { get; private set; }
		public bool isDone { get { return true; } }

		// A clip named by the file. The code asks only for files that exist, and nothing reads a clip's data.
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			return GetAudioClip(threeD, stream, AudioType.UNKNOWN);
		}

		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			AudioClip clip = new AudioClip();
			clip.name = Path.GetFileNameWithoutExtension(url);
			return clip;
		}
	}
}
