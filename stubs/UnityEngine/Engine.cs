// Stand-in for the Unity engine (no renderer, no sound output, no physical response):
// the frame loop, messages, coroutines, 2D trigger and collision messages, and the
// player's device (time, screen, language, touches, links, PlayerPrefs kept in memory).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	// The host's side of the engine: what Unity itself does when it loads a scene and runs frames.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		static readonly List<Routine> routines = new List<Routine> ();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo> ();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)> ();
		static int frame;
		static double time;

		class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public object wait;
			public double until;
			public int frame;
		}

		public static void Reset ()
		{
			objects.Clear ();
			routines.Clear ();
			touching.Clear ();
			frame = 0;
			time = 0;
			Input.touches = new Touch[0];
			EventSystems.EventSystem.current.SetSelectedGameObject (null);
		}

		// A prefab: it stays out of the scene until it is instantiated.
		public static void MakeAsset (GameObject prefab) { prefab.RemoveFromScene (); }

		// Awake goes to the given behaviours first, then to the rest of the scene.
		public static void Load (params MonoBehaviour[] first)
		{
			foreach (MonoBehaviour b in first.Concat (Behaviours ().Except (first)).ToArray ()) {
				Send (b, "Awake");
			}
		}

		public static void Frame (float deltaTime)
		{
			Time.deltaTime = deltaTime;
			time += deltaTime;
			frame++;
			Physics ();
			Broadcast ("Update");
			Resume (false);
			Broadcast ("LateUpdate");
			Resume (true);
		}

		public static void Focus (bool focus) { Broadcast ("OnApplicationFocus", focus); }

		static IEnumerable<MonoBehaviour> Behaviours () =>
			objects.Where (o => o.activeInHierarchy).SelectMany (o => o.Components).OfType<MonoBehaviour> ();

		static void Broadcast (string message, object arg = null)
		{
			foreach (MonoBehaviour b in Behaviours ().ToArray ()) {
				Send (b, message, arg);
			}
		}

		// Sends a message by name, private methods too, as Unity does.
		internal static void Send (MonoBehaviour b, string message, object arg = null)
		{
			if (!b.enabled || !b.gameObject.activeInHierarchy) {
				return;
			}
			if (!methods.TryGetValue ((b.GetType (), message), out MethodInfo m)) {
				m = b.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				methods [(b.GetType (), message)] = m;
			}
			try {
				m?.Invoke (b, m.GetParameters ().Length == 0 ? null : new[] { arg });
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
			}
		}

		internal static void Start (MonoBehaviour owner, IEnumerator body)
		{
			var r = new Routine { owner = owner, body = body };
			routines.Add (r);
			Step (r);
		}

		internal static void Stop (MonoBehaviour owner)
		{
			routines.RemoveAll (r => r.owner == owner);
		}

		static void Step (Routine r)
		{
			if (!r.body.MoveNext ()) {
				routines.Remove (r);
				return;
			}
			r.wait = r.body.Current;
			r.frame = frame;
			if (r.wait is WaitForSeconds w) {
				r.until = time + w.seconds - 1e-6;
			}
		}

		// yield null resumes on a later frame, WaitForSeconds once that much game time has passed,
		// WaitForEndOfFrame at the end of the frame; a coroutine of an inactive object stops.
		static void Resume (bool endOfFrame)
		{
			foreach (Routine r in routines.ToArray ()) {
				if (!routines.Contains (r)) {
					continue;
				}
				if (!r.owner.gameObject.activeInHierarchy) {
					routines.Remove (r);
				} else if (endOfFrame ? r.wait is WaitForEndOfFrame : r.wait is WaitForSeconds ? time >= r.until : r.wait == null && r.frame < frame) {
					Step (r);
				}
			}
		}

		// Pairs of enabled colliders on active objects where one side has a Rigidbody2D.
		static void Physics ()
		{
			Collider2D[] colliders = objects.Where (o => o.activeInHierarchy).SelectMany (o => o.Components).OfType<Collider2D> ().Where (c => c.enabled).ToArray ();
			var now = new HashSet<(Collider2D, Collider2D)> ();
			foreach (Collider2D a in colliders.Where (c => c.GetComponent<Rigidbody2D> () != null)) {
				Bounds box = a.bounds;
				foreach (Collider2D b in colliders) {
					if (b != a && !now.Contains ((b, a)) && box.Overlaps2D (b.bounds)) {
						now.Add ((a, b));
					}
				}
			}
			foreach ((Collider2D a, Collider2D b) in now) {
				bool trigger = a.isTrigger || b.isTrigger;
				bool enter = !touching.Contains ((a, b));
				if (trigger) {
					SendPair (a, b, enter ? "OnTriggerEnter2D" : "OnTriggerStay2D", false);
				} else if (enter) {
					SendPair (a, b, "OnCollisionEnter2D", true);
				}
			}
			touching = now;
		}

		static void SendPair (Collider2D a, Collider2D b, string message, bool collision)
		{
			foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) }) {
				foreach (MonoBehaviour m in self.gameObject.Components.OfType<MonoBehaviour> ()) {
					Send (m, message, collision ? new Collision2D () : other);
				}
			}
		}
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
	}

	public enum SystemLanguage
	{
		Arabic, Chinese, Dutch, English, French, German, Italian, Japanese, Korean,
		Portuguese, Russian, Spanish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		// No browser or other app here: the link is printed, the one line a user sees of it.
		public static void OpenURL (string url) { Console.WriteLine ("OpenURL " + url); }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	// Set by the host each frame.
	public static class Input
	{
		public static Touch[] touches = new Touch[0];

		public static int touchCount => touches.Length;
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int> ();

		public static int GetInt (string key) => GetInt (key, 0);

		public static int GetInt (string key, int defaultValue) => ints.TryGetValue (key, out int v) ? v : defaultValue;

		public static void SetInt (string key, int value) { ints [key] = value; }

		public static void DeleteAll () { ints.Clear (); }
	}
}
