/*
 * Runs the game one text command at a time in place of a device. Start builds the scene from a
 * language and a seed. Run splits a command into words and sends it to one handler: frame
 * stepping, touch, click, select, switch, app focus, or a reflective read for "print". Every
 * handler that changes the game ends in Frame, which turns the held finger into Input.touches and
 * advances Engine by one FrameTime. The only state kept between commands is finger, the point of
 * the touch that is down, which links touch, move and release.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Does what the device and Unity's input do: frames of game time, touches, button presses,
// switches, app focus; after each command, one status line.
public class Host
{
	/// <summary>
	/// One sixtieth of a second per frame, so "frames 60" advances one second of game time.
	/// </summary>
	public const float FrameTime = 1f / 60f;
	/// <summary>
	/// Lets Member find private and static fields and properties as well as public instance ones.
	/// </summary>
	const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	/// <summary>
	/// Where the finger is down, or null when none is, in which case Frame sends no touches and
	/// "move" is refused.
	/// </summary>
	Vector2? finger;

	public static Host Start (SystemLanguage language, int seed)
	{
		Scene.Build (language, seed);
		return new Host ();
	}

	public string Run (string line)
	{
		// RemoveEmptyEntries keeps doubled spaces from making empty words; arg gives null past the
		// last word, and each handler refuses a null where it needs a value.
		string[] w = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		string arg (int i) => i < w.Length ? w [i] : null;
		// Needs exactly "print object member"; Member runs before the word count is checked, and
		// the value is shown in player-visible form by Show.
		if (arg (0) == "print") {
			return Member (arg (1), arg (2), out object owner, out MemberInfo member) && w.Length == 3
				? Show (member is FieldInfo f ? f.GetValue (owner) : ((PropertyInfo)member).GetValue (owner))
				: "cannot read: " + line;
		}
		// Each case returns whether the command was understood; any false, or an unknown first
		// word, becomes "cannot read" instead of a status line.
		bool done = w.Length > 0 && (w [0] switch {
			"frames" => int.TryParse (arg (1), out int n) && Frames (n),
			"touch" => Press (Point (arg (1), arg (2)), TouchPhase.Began),
			"move" => finger != null && Press (Point (arg (1), arg (2)), TouchPhase.Moved),
			"release" => Press (finger, TouchPhase.Ended),
			"click" => Click (arg (1), arg (2), arg (3)),
			"select" => Select (arg (1)),
			"toggle" => Flip (arg (1), arg (2)),
			"focus" => bool.TryParse (arg (1), out bool focus) && Focus (focus),
			_ => false
		});
		return done ? Status () : "cannot read: " + line;
	}

	public string Status ()
	{
		Transform car = Managers.characterManager.charAnim.transform;
		// eulerAngles.z runs from 0 to 360; it is mapped into -180..180, so 350 is reported as -10
		// and 10 stays 10.
		float heading = car.eulerAngles.z > 180 ? car.eulerAngles.z - 360 : car.eulerAngles.z;
		// Invariant culture keeps decimals written with a dot whatever the machine's locale.
		return string.Create (CultureInfo.InvariantCulture,
			$"state={SceneManager.gameState} score={SceneManager.score} best={SceneManager.hiScore} gems={CharacterManager.gem} alive={CharacterManager.isAlive} ready={CharacterManager.isReady} car={car.position.x:F2},{car.position.y:F2} heading={heading:F0} roads={RoadManager.usingRoads.Count} mission={MissionManager.currentMission} progress={MissionManager.progress}");
	}

	bool Frames (int n)
	{
		for (int i = 0; i < n; i++) {
			Frame (TouchPhase.Stationary);
		}
		// A negative count runs no frames and is refused; zero is accepted and only reports the
		// status.
		return n >= 0;
	}

	void Frame (TouchPhase phase)
	{
		// With no finger down the frame gets an empty touch array rather than a stale touch.
		Input.touches = finger == null ? new Touch[0] : new[] { new Touch { position = finger.Value, phase = phase } };
		Engine.Frame (FrameTime);
	}

	/// <summary>
	/// Both coordinates must parse in invariant culture; if either fails the result is null, which
	/// Press refuses.
	/// </summary>
	static Vector2? Point (string x, string y) =>
		float.TryParse (x, CultureInfo.InvariantCulture, out float px) && float.TryParse (y, CultureInfo.InvariantCulture, out float py) ? new Vector2 (px, py) : null;

	// A finger comes down, moves or lifts: one frame with that phase.
	bool Press (Vector2? at, TouchPhase phase)
	{
		if (at == null) {
			return false;
		}
		// The finger is stored before the frame so that frame sees the new point; on Ended it is
		// cleared after, so the lift is reported once and later frames have no touch.
		finger = at;
		Frame (phase);
		if (phase == TouchPhase.Ended) {
			finger = null;
		}
		return true;
	}

	// A button press: the public method of a component on that GameObject.
	bool Click (string objectName, string methodName, string number)
	{
		// No number means a method with no parameters, an integer means one int parameter, and
		// anything else gives null so that no component is searched and the click is refused.
		object[] args = number == null ? new object[0] : int.TryParse (number, out int n) ? new object[] { n } : null;
		GameObject go = GameObject.Find (objectName ?? "");
		foreach (Component c in go == null || args == null ? new Component[0] : go.GetComponents<Component> ()) {
			// The lookup matches parameter types exactly, so "click obj Foo 3" only finds a public
			// instance Foo(int).
			MethodInfo m = c.GetType ().GetMethod (methodName ?? "", BindingFlags.Public | BindingFlags.Instance, args.Select (a => a.GetType ()).ToArray ());
			if (m != null) {
				try {
					m.Invoke (c, args);
				} catch (TargetInvocationException e) {
					// Rethrows the game's own exception with its stack, so Program prints its type
					// and message rather than TargetInvocationException.
					ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				}
				// The first component with a matching method is the only one called.
				return true;
			}
		}
		return false;
	}

	bool Select (string objectName)
	{
		GameObject go = GameObject.Find (objectName ?? "");
		// An unknown name clears the selection and the command is still refused.
		EventSystem.current.SetSelectedGameObject (go);
		return go != null;
	}

	// Flips a switch and calls what the scene wires to it.
	bool Flip (string objectName, string field)
	{
		// The member must be a field holding a Toggle; properties and other types are refused.
		if (!Member (objectName, field, out object owner, out MemberInfo member) || !(member is FieldInfo f) || !(f.GetValue (owner) is Toggle toggle)) {
			return false;
		}
		toggle.isOn = !toggle.isOn;
		// The handler comes from Scene.Wiring; a toggle with no entry only has isOn changed.
		if (Scene.Wiring.TryGetValue (toggle, out Action wired)) {
			wired ();
		}
		return true;
	}

	bool Focus (bool focus)
	{
		Engine.Focus (focus);
		return true;
	}

	static bool Member (string objectName, string name, out object owner, out MemberInfo member)
	{
		owner = null;
		member = null;
		GameObject go = GameObject.Find (objectName ?? "");
		foreach (Component c in go == null ? new Component[0] : go.GetComponents<Component> ()) {
			// Components are tried in GetComponents order and a field is tried before a property
			// on each, so the first match wins.
			member = (MemberInfo)c.GetType ().GetField (name ?? "", Members) ?? c.GetType ().GetProperty (name ?? "", Members);
			if (member != null) {
				owner = c;
				return true;
			}
		}
		return false;
	}

	// What the player sees of it.
	static string Show (object value) => value switch {
		Text t => t.text,
		TextMesh m => m.text,
		GameObject g => g.activeSelf ? "active" : "inactive",
		Animator a => a.lastTrigger ?? "none",
		Component c => c.gameObject.activeSelf ? "active" : "inactive",
		IFormattable f => f.ToString (null, CultureInfo.InvariantCulture),
		_ => value?.ToString () ?? "none"
	};
}
