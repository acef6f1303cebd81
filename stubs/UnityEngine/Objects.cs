// Stands in for the Unity engine: the object tree (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour). EngineHost (Host.cs) runs their Awake/Start/Update/LateUpdate and
// takes destroyed objects away at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		string object_name = "";

		// A component shares its GameObject's name.
		public virtual string name { get { return object_name; } set { object_name = value; } }

		// Set when the end of a frame takes the object away; from then on it compares equal to null.
		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed;
			bool bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }

		public override int GetHashCode() { return base.GetHashCode(); }

		// The object goes at the end of the frame (a GameObject with its children).
		public static void Destroy(Object obj)
		{
			if (!ReferenceEquals(obj, null)) EngineHost.destroy_queue.Add(obj);
		}

		// A deep copy of a GameObject (components, children, public fields) placed in the scene,
		// its behaviours then awoken; other objects are copied field by field.
		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (!(original is GameObject)) {
				Object o = (Object)original.MemberwiseClone();
				o.name = original.name + "(Clone)";
				return o;
			}
			GameObject copy = EngineHost.clone((GameObject)original);
			EngineHost.awake_tree(copy);
			return copy;
		}

		// The copy is placed at position and rotation (in the world) before its Awake.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject copy = EngineHost.clone((GameObject)original);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			EngineHost.awake_tree(copy);
			return copy;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active_self = true;
		// A loaded resource (a prefab): not in the scene, only copied by Instantiate.
		internal bool is_asset;

		public int layer;

		public GameObject() : this("New Game Object", false) { }
		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			is_asset = asset;
			AddComponent<Transform>();
			if (!asset) EngineHost.scene.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		internal bool activeInHierarchy
		{
			get {
				for (Transform t = transform; t != null; t = t.parent_t)
					if (!t.gameObject.active_self) return false;
				return !is_asset;
			}
		}

		// Old API: the object and all its children.
		public void SetActiveRecursively(bool state)
		{
			active_self = state;
			foreach (Transform t in transform.children) t.gameObject.SetActiveRecursively(state);
			if (state) EngineHost.awake_tree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			EngineHost.added(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		// By class name (its own or a base class's).
		public Component GetComponent(string type)
		{
			foreach (Component c in components) {
				if (c.destroyed) continue;
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == type) return c;
			}
			return null;
		}

		// This object and its children, depth first, leaving out inactive objects.
		public Component[] GetComponentsInChildren(Type type)
		{
			List<Component> list = new List<Component>();
			collect(type, list);
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>()
		{
			Component[] found = GetComponentsInChildren(typeof(T));
			T[] ret = new T[found.Length];
			for (int i = 0; i < found.Length; i++) ret[i] = (T)(object)found[i];
			return ret;
		}

		void collect(Type type, List<Component> list)
		{
			if (!active_self || destroyed) return;
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform t in transform.children) t.gameObject.collect(type, list);
		}

		// An active object of the scene with this name, or null.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.scene)
				if (!go.destroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public Transform transform { get { return gameObject.transform; } }
		public Camera camera { get { return gameObject.camera; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return gameObject.GetComponentsInChildren(type); }

		// Called on the copy after Instantiate has copied the fields (engine components with
		// collections of their own make fresh ones here).
		internal virtual void cloned() { }
	}

	public class Transform : Component
	{
		internal Transform parent_t;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Vector3 position
		{
			get { return parent_t == null ? localPosition : parent_t.TransformPoint(localPosition); }
			set { localPosition = parent_t == null ? value : parent_t.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent_t == null ? localRotation : parent_t.rotation * localRotation; }
			set { localRotation = parent_t == null ? value : Quaternion.Inverse(parent_t.rotation) * value; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			p = localRotation * new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z) + localPosition;
			return parent_t == null ? p : parent_t.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parent_t != null) p = parent_t.InverseTransformPoint(p);
			p = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
		}

		// Degrees about the object's own axes.
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers.x, eulers.y, eulers.z); }

		public void LookAt(Vector3 worldPosition)
		{
			rotation = Quaternion.LookRotation(worldPosition - position, Vector3.up);
		}

		// Keeps the world position, as Unity's parent setter does.
		public Transform parent
		{
			get { return parent_t; }
			set { SetParent(value, true); }
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 p = position;
			Quaternion r = rotation;
			if (parent_t != null) parent_t.children.Remove(this);
			parent_t = parent;
			if (parent != null) parent.children.Add(this);
			if (worldPositionStays) {
				position = p;
				rotation = r;
			}
			if (parent != null && gameObject.activeInHierarchy) EngineHost.awake_tree(gameObject);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		// Runs the routine at once up to its first yield; EngineHost resumes it each frame after
		// Update.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine);
			EngineHost.coroutines.Add(co);
			co.step();
			return co;
		}
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done;
		// What the routine waits for: a frame number, a WWW or another coroutine.
		internal int wait_frame;
		internal WWW wait_www;
		internal Coroutine wait_co;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal bool ready()
		{
			if (wait_www != null) return wait_www.isDone;
			if (wait_co != null) return wait_co.done;
			return Time.frameCount >= wait_frame;
		}

		internal void step()
		{
			wait_www = null;
			wait_co = null;
			if (!routine.MoveNext()) { done = true; return; }
			object y = routine.Current;
			if (y is WWW w) wait_www = w;
			else if (y is Coroutine c) wait_co = c;
			// null, 0 or anything else: the next frame
			wait_frame = Time.frameCount + 1;
		}
	}
}
