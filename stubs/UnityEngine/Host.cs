// Stands in for the Unity engine: the frame loop that plays Unity's part (EngineHost, host-side,
// not Unity API), Time, Screen, Application, Handheld and WWW (no network here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	// Host-side, not Unity API. Step() runs one frame: Time advances and Input takes the fed
	// state; Start (once, before the first Update) then Update on every enabled behaviour of an
	// active object; particle systems advance; waiting coroutines resume; LateUpdate; then the
	// objects passed to Destroy go (OnDestroy first). Awake runs when a behaviour is added to, or
	// instantiated on, an active object, else when the object becomes active.
	public static class EngineHost
	{
		// Seconds per frame (Time.deltaTime); the host may change it.
		public static float DeltaTime = 1f / 60f;

		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> destroy_queue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();

		public static void Step()
		{
			Time.frame();
			Input.frame();

			MonoBehaviour[] list = behaviours.ToArray();
			foreach (MonoBehaviour mb in list) {
				if (live(mb) && !mb.started) {
					mb.started = true;
					call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in list)
				if (live(mb) && mb.started) call(mb, "Update");

			foreach (GameObject go in scene.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
					if (c is ParticleSystem ps) ps.advance(Time.deltaTime);
			}

			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done || co.owner == null || !co.owner.gameObject.activeInHierarchy) {
					coroutines.Remove(co);
					continue;
				}
				if (co.ready()) co.step();
			}

			foreach (MonoBehaviour mb in list)
				if (live(mb) && mb.started) call(mb, "LateUpdate");

			flush_destroy();
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		// Empties the scene (without OnDestroy) and resets time, input, coroutines, loaded
		// resources, DeltaTime and the screen size.
		public static void Reset()
		{
			foreach (GameObject go in scene) {
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			scene.Clear();
			behaviours.Clear();
			destroy_queue.Clear();
			coroutines.Clear();
			Resources.loaded.Clear();
			Input.reset();
			Time.reset();
			Screen.SetResolution(960, 640, true);
			DeltaTime = 1f / 60f;
		}

		static bool live(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		// Awake, Start, Update, LateUpdate, OnDestroy: the behaviour's own method of that name
		// without parameters, of any access, found on its class or a base class.
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> hooks = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		static void call(MonoBehaviour mb, string hook)
		{
			Type type = mb.GetType();
			Dictionary<string, MethodInfo> found;
			if (!hooks.TryGetValue(type, out found)) hooks[type] = found = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (!found.TryGetValue(hook, out m)) {
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				found[hook] = m;
			}
			if (m != null) ((Action)Delegate.CreateDelegate(typeof(Action), mb, m))();
		}

		// A component has just been put on a GameObject.
		internal static void added(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours.Add(mb);
			if (c.gameObject.activeInHierarchy) awake(mb);
		}

		static void awake(MonoBehaviour mb)
		{
			if (mb.awoken) return;
			mb.awoken = true;
			call(mb, "Awake");
		}

		// Awake for the behaviours of an object and its children that are now active.
		internal static void awake_tree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) awake(mb);
			foreach (Transform t in go.transform.children.ToArray()) awake_tree(t.gameObject);
		}

		static void flush_destroy()
		{
			while (destroy_queue.Count > 0) {
				Object[] queue = destroy_queue.ToArray();
				destroy_queue.Clear();
				foreach (Object o in queue) {
					if (o.destroyed) continue;
					if (o is GameObject go) destroy_object(go);
					else if (o is Component c) {
						if (c is Transform) continue;
						destroy_component(c);
						c.gameObject.components.Remove(c);
					}
					else o.destroyed = true;
				}
			}
		}

		static void destroy_object(GameObject go)
		{
			foreach (Transform t in go.transform.children.ToArray()) destroy_object(t.gameObject);
			foreach (Component c in go.components) destroy_component(c);
			Transform parent = go.transform.parent_t;
			if (parent != null) parent.children.Remove(go.transform);
			scene.Remove(go);
			go.destroyed = true;
		}

		static void destroy_component(Component c)
		{
			if (c.destroyed) return;
			if (c is MonoBehaviour mb) {
				if (mb.awoken) call(mb, "OnDestroy");
				behaviours.Remove(mb);
			}
			c.destroyed = true;
		}

		// Instantiate: the object, its components and children are copied into the scene; the
		// copies' references to objects inside the copied tree point to the copies. Engine
		// components copy all their state, the game's behaviours their public fields (not
		// [NonSerialized]), arrays as new arrays. Instantiate then awakes the active copies.
		internal static GameObject clone(GameObject original)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = copy_tree(original, null, map);
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component c && !(c is Transform)) copy_fields(c, (Component)kv.Value, map);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static GameObject copy_tree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, false);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.layer = src.layer;
			dst.active_self = src.active_self;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			if (parent != null) {
				dst.transform.parent_t = parent;
				parent.children.Add(dst.transform);
			}
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = dst;
				dst.components.Add(n);
				if (n is MonoBehaviour mb) behaviours.Add(mb);
				map[c] = n;
			}
			foreach (Transform t in src.transform.children) copy_tree(t.gameObject, dst.transform, map);
			return dst;
		}

		static void copy_fields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			Assembly engine = typeof(Object).Assembly;
			for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType) {
				if (t == typeof(MonoBehaviour)) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (t.Assembly != engine && (!f.IsPublic || f.IsDefined(typeof(NonSerializedAttribute), false))) continue;
					f.SetValue(dst, remap(f.GetValue(src), map));
				}
			}
			dst.cloned();
		}

		static object remap(object value, Dictionary<Object, Object> map)
		{
			Object r;
			if (value is Object o && map.TryGetValue(o, out r)) return r;
			if (value is Array a) {
				Array copy = (Array)a.Clone();
				if (a.Rank == 1 && !a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(remap(copy.GetValue(i), map), i);
				return copy;
			}
			return value;
		}
	}

	// The clock is the frame count: each EngineHost.Step adds deltaTime.
	public static class Time
	{
		public static float deltaTime { get { return EngineHost.DeltaTime; } }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get { return time; } }
		public static int frameCount { get; private set; }

		internal static void frame()
		{
			frameCount++;
			time += deltaTime;
		}

		internal static void reset()
		{
			frameCount = 0;
			time = 0f;
		}
	}

	// The screen size behind Camera.pixelWidth/pixelHeight; 960x640 until SetResolution.
	public static class Screen
	{
		public static int width { get; private set; } = 960;
		public static int height { get; private set; } = 640;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Debug
	{
		// To the console log.
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class Application
	{
		// Opens nothing: the URL goes to the console log.
		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL: " + url); }

		// The host decides when to stop; the request goes to the console log.
		public static void Quit() { Console.WriteLine("Application.Quit"); }

		// The language of the machine: the setting GAME_LANGUAGE (a SystemLanguage name), English by
		// default.
		public static SystemLanguage systemLanguage {
			get {
				SystemLanguage lang;
				return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_LANGUAGE"), out lang) ? lang : SystemLanguage.English;
			}
		}
	}

	public enum SystemLanguage { English = 10, Japanese = 22 }

	public static class Handheld
	{
		public static void Vibrate() { }

		// No movie is played: it is over at once.
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			return true;
		}
	}

	// No network here: every request is over at once with an error and no bytes.
	public class WWW : IDisposable
	{
		readonly string url;

		public WWW(string url) { this.url = url; }

		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string error { get { return "no network: " + url; } }
		public byte[] bytes { get { return new byte[0]; } }

		public void Dispose() { }
	}
}

namespace UnityEngine.Assertions
{
	// Named by a using directive only; the game calls nothing on it.
	public static class Assert
	{
	}
}
