// Stand-in for the Unity engine (the host program): audio as data holders (nothing is heard) and WWW
// reading file:/// URLs at once.
using System;
using System.IO;

namespace UnityEngine
{
	public enum AudioType { UNKNOWN = 0, OGGVORBIS = 14, WAV = 20, MPEG = 13 }

	public class AudioClip : Object
	{
		internal byte[] mData;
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

	public class WWW : IDisposable
	{
		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			while (path.StartsWith("//")) path = path.Substring(1);
			if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
			try
			{
				bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				error = e.Message;
				bytes = new byte[0];
			}
		}

		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		// A clip holding the file's bytes; null when the file could not be read.
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			return GetAudioClip(threeD, stream, AudioType.UNKNOWN);
		}

		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			if (error != null) return null;
			AudioClip clip = new AudioClip();
			clip.name = Path.GetFileNameWithoutExtension(url);
			clip.mData = bytes;
			return clip;
		}

		public void Dispose() { }
	}
}
