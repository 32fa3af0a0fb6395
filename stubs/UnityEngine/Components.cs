// Stand-in for the Unity engine: camera, renderers, animator and audio components (no rendering, no sound).
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The first active camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
		}

		/// <summary>Orthographic: viewport (0,0) is the bottom left of the view, (1,1) its top right.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector3 centre = transform.position;
			return new Vector3(
				centre.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
				centre.y + (position.y - 0.5f) * 2f * orthographicSize,
				centre.z + position.z);
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Behaviour
	{
		public Material material;
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public Gradient colorGradient;
		public AnimationCurve widthCurve;
	}

	/// <summary>Plays no animation; it keeps the last trigger set.</summary>
	public class Animator : Behaviour
	{
		public string lastTrigger { get; private set; }

		public void SetTrigger(string name) { lastTrigger = name; }
	}

	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return (float)samples / frequency; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
		}
	}

	/// <summary>A playing clip counts as playing until its length has passed in real time, unless it loops.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		bool playing;
		float playEnd;

		public bool isPlaying { get { return playing && clip != null && (loop || Time.realtimeSinceStartup < playEnd); } }

		public void Play()
		{
			playing = clip != null;
			playEnd = Time.realtimeSinceStartup + (clip != null ? clip.length : 0f);
		}

		public void Stop() { playing = false; }

		public void PlayOneShot(AudioClip oneShot) {}
	}

	public class AudioListener : Behaviour {}
}
