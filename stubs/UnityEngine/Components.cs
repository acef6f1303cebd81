// Stands in for the Unity engine: camera, sound, animation, particle and mesh components and
// materials. They keep the state the game sets and reads; nothing is drawn or sounded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { SolidColor = 2, Depth = 3 }
	public enum WrapMode { Loop = 2 }
	public enum FullScreenMovieControlMode { CancelOnInput = 2 }
	public enum FullScreenMovieScalingMode { AspectFill = 2 }

	public class Camera : Behaviour
	{
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		// The clip planes under their old names.
		public float near = 0.3f;
		public float far = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags;
		public Color backgroundColor;
		// Only held; the projection below is worked out from the transform.
		public Matrix4x4 worldToCameraMatrix;

		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }

		// Half the view's height at distance z (the camera looks along its own +z).
		float half_height(float z)
		{
			return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
		}

		// x, y 0..1 across the camera's rect, z the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = half_height(p.z);
			float aspect = pixelWidth / pixelHeight;
			return new Vector3(p.x / (2f * h * aspect) + 0.5f, p.y / (2f * h) + 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = half_height(position.z);
			float aspect = pixelWidth / pixelHeight;
			Vector3 p = new Vector3((position.x - 0.5f) * 2f * h * aspect, (position.y - 0.5f) * 2f * h, position.z);
			return transform.rotation * p + transform.position;
		}
	}

	public class AudioClip : Object
	{
		public int frequency { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.frequency = frequency;
			return clip;
		}
	}

	// Plays until Stop (the stand-in has no sound to run out).
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }

		// Host-side record, not Unity API: the delay in samples given to the last Play.
		public ulong lastDelay { get; private set; }

		public void Play() { Play(0); }

		public void Play(ulong delay)
		{
			isPlaying = true;
			lastDelay = delay;
		}

		public void Stop() { isPlaying = false; }
	}

	public class AnimationClip : Object
	{
	}

	public class AnimationState
	{
		public string name;
		public bool enabled;
		public float time;
		public float weight;
		public float length = 1f;
		public int layer;
		public WrapMode wrapMode;

		internal AnimationState copy() { return (AnimationState)MemberwiseClone(); }
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public bool playAutomatically = true;
		public AnimationClip clip;

		// A state for every name asked for (the stand-in holds no clips to check against).
		public AnimationState this[string name]
		{
			get {
				AnimationState s;
				if (!states.TryGetValue(name, out s)) {
					s = new AnimationState();
					s.name = name;
					states[name] = s;
				}
				return s;
			}
		}

		// Plays one state alone from its start.
		public bool Play(string animation)
		{
			foreach (AnimationState s in states.Values) s.enabled = false;
			AnimationState st = this[animation];
			st.enabled = true;
			st.weight = 1f;
			st.time = 0f;
			return true;
		}

		public AnimationState PlayQueued(string animation)
		{
			AnimationState st = this[animation];
			st.enabled = true;
			return st;
		}

		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState st = this[animation];
			st.enabled = true;
			st.weight = targetWeight;
		}

		public void Rewind(string name) { this[name].time = 0f; }

		public void Stop(string name)
		{
			AnimationState st = this[name];
			st.enabled = false;
			st.time = 0f;
		}

		internal override void cloned()
		{
			Dictionary<string, AnimationState> copy = new Dictionary<string, AnimationState>();
			foreach (KeyValuePair<string, AnimationState> kv in states)
				copy[kv.Key] = kv.Value.copy();
			states = copy;
		}
	}

	// Plays for a fixed duration: EngineHost advances its time each frame by deltaTime times
	// playbackSpeed until the end, when it stops and is no longer alive.
	public class ParticleSystem : Component
	{
		internal const float duration = 5f;
		internal bool playing = true;	// plays on awake, as Unity's default
		internal bool paused;

		public float time;
		public float playbackSpeed = 1f;
		public float startSize = 1f;
		public Color startColor = Color.white;

		public bool isPlaying { get { return playing; } }

		public void Play()
		{
			if (!playing && !paused) time = 0f;
			playing = true;
			paused = false;
		}

		public void Pause()
		{
			paused = true;
			playing = false;
		}

		public bool IsAlive() { return playing || paused; }

		internal void advance(float dt)
		{
			if (!playing) return;
			time += dt * playbackSpeed;
			if (time >= duration) {
				time = duration;
				playing = false;
			}
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset = new Vector2(0f, 0f);
		public Vector2 mainTextureScale = new Vector2(1f, 1f);
		public Color color = Color.white;
		public int renderQueue = 2000;

		// Old API: a material from shader source text (kept, not compiled).
		public Material(string contents) { }

		internal Material copy() { return (Material)MemberwiseClone(); }
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];

		// The first material.
		public Material material
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set {
				if (mats.Length == 0) mats = new Material[1];
				mats[0] = value;
			}
		}

		// The array is a copy; the materials in it are the renderer's own.
		public Material[] materials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = (Material[])value.Clone(); }
		}

		// A copy gets materials of its own.
		internal override void cloned()
		{
			Material[] copy = new Material[mats.Length];
			for (int i = 0; i < mats.Length; i++) copy[i] = mats[i].copy();
			mats = copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		List<int[]> triangles = new List<int[]>();

		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];

		public int subMeshCount
		{
			get { return triangles.Count; }
			set {
				while (triangles.Count < value) triangles.Add(new int[0]);
				while (triangles.Count > value) triangles.RemoveAt(triangles.Count - 1);
			}
		}

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			triangles.Clear();
		}

		public int[] GetTriangles(int submesh) { return triangles[submesh]; }

		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh >= subMeshCount) subMeshCount = submesh + 1;
			this.triangles[submesh] = triangles;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}
}
