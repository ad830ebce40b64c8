// Stand-in for the Unity engine (no renderer, no sound output, no physical response):
// objects, GameObjects and their components, the Transform hierarchy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;

		public virtual string name { get => objectName; set => objectName = value; }

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<Object, Object> ();
			GameObject clone = source.CloneInto (map, null);
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component c && !(c is Transform)) {
					CopyFields (c, (Component)pair.Value, map);
				}
			}
			clone.name = source.name + "(Clone)";
			clone.transform.localPosition = position;
			clone.transform.localRotation = rotation;
			foreach (Object o in map.Values) {
				if (o is MonoBehaviour b && b.gameObject.activeInHierarchy) {
					Engine.Send (b, "Awake");
				}
			}
			return (T)map [original];
		}

		// Every field is copied; a reference that leads inside the original leads to the clone's part.
		static void CopyFields (Component from, Component to, Dictionary<Object, Object> map)
		{
			// Unity's Instantiate copies only serialized fields and gives the clone its own
			// serialized lists; here private and non-serialized fields are copied too, and only
			// arrays are duplicated, so a List field is shared with the original.
			for (Type t = from.GetType (); t != typeof (Component); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object value = f.GetValue (from);
					if (value is Array array) {
						Array copy = (Array)array.Clone ();
						for (int i = 0; i < copy.Length; i++) {
							copy.SetValue (Mapped (copy.GetValue (i), map), i);
						}
						value = copy;
					}
					f.SetValue (to, Mapped (value, map));
				}
			}
		}

		static object Mapped (object value, Dictionary<Object, Object> map) =>
			value is Object o && map.TryGetValue (o, out Object clone) ? clone : value;

		/// <summary>
		/// Acts at once, deactivating the object and taking it out of the scene; Unity waits until
		/// after the frame's updates, and a destroyed object then equals null, which it never does
		/// here.
		/// </summary>
		public static void Destroy (Object obj)
		{
			if (obj is GameObject go) {
				go.SetActive (false);
				go.RemoveFromScene ();
			} else if (obj is Component c) {
				c.gameObject.components.Remove (c);
			}
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool inScene = true;
		bool active = true;

		public Transform transform { get; }
		public string tag = "Untagged";

		public GameObject (string name, params Type[] components)
		{
			this.name = name;
			transform = Array.IndexOf (components, typeof (RectTransform)) >= 0 ? new RectTransform () : new Transform ();
			Attach (transform);
			foreach (Type t in components) {
				if (t != typeof (RectTransform)) {
					AddComponent (t);
				}
			}
			Engine.objects.Add (this);
		}

		public bool activeSelf => active;

		public bool activeInHierarchy => active && inScene && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only sets the flag: unlike Unity, no OnEnable or OnDisable is sent, and a first
		/// activation sends no Awake.
		/// </summary>
		public void SetActive (bool value) { active = value; }

		void Attach (Component c)
		{
			c.gameObject = this;
			components.Add (c);
		}

		/// <summary>
		/// Unlike Unity, no Awake is sent to the new component.
		/// </summary>
		public Component AddComponent (Type t)
		{
			var c = (Component)Activator.CreateInstance (t);
			Attach (c);
			return c;
		}

		public T AddComponent<T> () where T : Component => (T)AddComponent (typeof (T));

		public T GetComponent<T> ()
		{
			foreach (Component c in components) {
				if (c is T t) {
					return t;
				}
			}
			return default;
		}

		public T[] GetComponents<T> () => components.OfType<T> ().ToArray ();

		internal IEnumerable<Component> Components => components.ToArray ();

		/// <summary>
		/// Matches the whole name only; Unity also takes a path of names separated by '/'.
		/// </summary>
		public static GameObject Find (string name)
		{
			foreach (GameObject go in Engine.objects) {
				if (go.name == name && go.activeInHierarchy) {
					return go;
				}
			}
			return null;
		}

		internal void RemoveFromScene ()
		{
			inScene = false;
			foreach (Transform child in transform.children) {
				child.gameObject.RemoveFromScene ();
			}
		}

		internal GameObject CloneInto (Dictionary<Object, Object> map, Transform parent)
		{
			var clone = new GameObject (name, transform is RectTransform ? new[] { typeof (RectTransform) } : Type.EmptyTypes);
			clone.tag = tag;
			clone.active = active;
			map [this] = clone;
			map [transform] = clone.transform;
			foreach (Component c in components) {
				if (!(c is Transform)) {
					map [c] = clone.AddComponent (c.GetType ());
				}
			}
			clone.transform.localScale = transform.localScale;
			clone.transform.localRotation = transform.localRotation;
			clone.transform.localPosition = transform.localPosition;
			if (parent != null) {
				clone.transform.SetParent (parent, false);
			}
			foreach (Transform child in transform.children.ToArray ()) {
				child.gameObject.CloneInto (map, clone.transform);
			}
			return clone;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public string tag { get => gameObject.tag; set => gameObject.tag = value; }

		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal Transform parent;
		internal readonly List<Transform> children = new List<Transform> ();

		public Vector3 position {
			get => parent == null ? localPosition : parent.TransformPoint (localPosition);
			set => localPosition = parent == null ? value : parent.InverseTransformPoint (value);
		}

		public Quaternion rotation {
			get => parent == null ? localRotation : parent.rotation * localRotation;
			set => localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value;
		}

		public Vector3 eulerAngles {
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler (value);
		}

		public Vector3 up => rotation * Vector3.up;

		public Vector3 TransformPoint (Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale (localScale, p);
			return parent == null ? local : parent.TransformPoint (local);
		}

		public Vector3 InverseTransformPoint (Vector3 p)
		{
			Vector3 local = parent == null ? p : parent.InverseTransformPoint (p);
			Vector3 v = Quaternion.Inverse (localRotation) * (local - localPosition);
			return new Vector3 (v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}

		public void Rotate (float x, float y, float z)
		{
			localRotation = localRotation * Quaternion.Euler (x, y, z);
		}

		public void SetParent (Transform p) { SetParent (p, true); }

		public void SetParent (Transform p, bool worldPositionStays)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			parent?.children.Remove (this);
			parent = p;
			p?.children.Add (this);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
			}
		}

		// The axis-aligned box around the unit square of this transform, in world space.
		internal Bounds WorldBox (float depth)
		{
			Vector3 min = new Vector3 (float.MaxValue, float.MaxValue, 0), max = new Vector3 (float.MinValue, float.MinValue, 0);
			for (int i = 0; i < 4; i++) {
				Vector3 c = TransformPoint (new Vector3 (i % 2 - 0.5f, i / 2 - 0.5f, 0));
				min = new Vector3 (Math.Min (min.x, c.x), Math.Min (min.y, c.y), 0);
				max = new Vector3 (Math.Max (max.x, c.x), Math.Max (max.y, c.y), 0);
			}
			Vector3 center = (min + max) * 0.5f;
			return new Bounds (new Vector3 (center.x, center.y, position.z), new Vector3 (max.x - min.x, max.y - min.y, depth));
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		public Vector2 sizeDelta;

		/// <summary>
		/// Reads and writes localPosition directly; in Unity it is measured from the anchors, and
		/// SetSizeWithCurrentAnchors also takes the anchors into account.
		/// </summary>
		public Vector2 anchoredPosition {
			get => localPosition;
			set => localPosition = new Vector3 (value.x, value.y, localPosition.z);
		}

		public void SetSizeWithCurrentAnchors (Axis axis, float size)
		{
			sizeDelta = axis == Axis.Horizontal ? new Vector2 (size, sizeDelta.y) : new Vector2 (sizeDelta.x, size);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine (IEnumerator routine) { Engine.Start (this, routine); }

		// As in Unity, this stops only coroutines that were started by that name: none is, here.
		public void StopCoroutine (string methodName) { }

		public void StopAllCoroutines () { Engine.Stop (this); }
	}

	[AttributeUsage (AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute (string header) { }
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame
	{
	}
}
