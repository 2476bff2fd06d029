// Stand-in for the Unity engine (UnityEngine): audio, cameras, renderers, textures, movies, WWW, colliders.
// A plain replacement written for this project so the scripts run outside Unity; not Unity's code.
// Nothing is drawn or heard: sounds and movies keep their play state over time, textures are blank.
using System;
using System.IO;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		// A blank clip lasts this long
		public float length = 1f;
		public bool isReadyToPlay { get { return true; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool ignoreListenerVolume;
		float m_fEndTime = -1f;
		public bool isPlaying { get { return m_fEndTime >= 0f && (loop || Time.time < m_fEndTime); } }
		public void Play()
		{
			if (clip != null) m_fEndTime = Time.time + clip.length;
		}
		public void PlayOneShot(AudioClip oneShot) { }
		public void Stop() { m_fEndTime = -1f; }
	}

	public class AudioListener : Behaviour
	{
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 384f;
		public bool isOrthoGraphic = true;
		public static Camera main
		{
			get
			{
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
					if (((Camera)o).tag == "MainCamera") return (Camera)o;
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode;
	}

	// A blank picture: every pixel has the colour it was made with
	public class Texture2D : Texture
	{
		public Color blankColor = Color.white;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public Color GetPixel(int x, int y) { return blankColor; }
	}

	// A blank movie: it plays for its length, then stops
	public class MovieTexture : Texture
	{
		public float duration = 3f;
		float m_fEndTime = -1f;
		public bool isPlaying { get { return m_fEndTime >= 0f && Time.time < m_fEndTime; } }
		public void Play() { m_fEndTime = Time.time + duration; }
		public void Stop() { m_fEndTime = -1f; }
	}

	// Reads local files at once; no network
	public class WWW : IDisposable
	{
		public string url;
		public byte[] bytes = new byte[0];
		public string error;
		public bool isDone { get { return true; } }
		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			if (File.Exists(path)) bytes = File.ReadAllBytes(path);
			else error = "Couldn't open file " + path;
		}
		public int size { get { return bytes.Length; } }
		public AudioClip audioClip { get { return GetAudioClip(false); } }
		public AudioClip GetAudioClip(bool threeD)
		{
			AudioClip clip = new AudioClip();
			clip.name = Path.GetFileNameWithoutExtension(url);
			return clip;
		}
		public void LoadImageIntoTexture(Texture2D tex) { }
		public void Dispose() { }
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}
}
