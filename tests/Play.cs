using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The scripts keep static state: the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Starts the game through the example, as a player would, and drives it.
public static class Play
{
	public static Host Fresh (SystemLanguage language = SystemLanguage.English, int seed = 1)
	{
		PlayerPrefs.DeleteAll ();
		// PlayerPrefs is emptied first, so each start behaves like a first launch (daily bonus day
		// 0, 0 gems).
		return Host.Start (language, seed);
	}

	// Past the splash and the daily bonus popup, to the menu.
	public static Host AtMenu (int seed = 1, SystemLanguage language = SystemLanguage.English)
	{
		Host host = Fresh (language, seed);
		// 120 frames cover the splash and the daily bonus delay.
		host.Run ("frames 120");
		host.Run ("click sceneManager HideDailyBonusPopup");
		Assert.Equal ("Menu", SceneManager.gameState);
		return host;
	}

	// From the menu, a run; with taps, tap control switched on first.
	public static Host Running (bool taps = false)
	{
		Host host = AtMenu ();
		if (taps) {
			host.Run ("toggle gameModeManager tapToggle");
		}
		host.Run ("click sceneManager LoadSceneFromMenu");
		return host;
	}

	// A run whose car has crossed the start line.
	public static Host Ready (bool taps = false)
	{
		Host host = Running (taps);
		Until (host, () => CharacterManager.isReady);
		return host;
	}

	/// <summary>
	/// Runs at most that many frames (1200 is 20 s at 60 frames a second). If the condition is
	/// still false, the game status is the failure message.
	/// </summary>
	public static string Until (Host host, Func<bool> done, int frames = 1200)
	{
		for (int i = 0; i < frames && !done (); i++) {
			host.Run ("frames 1");
		}
		Assert.True (done (), host.Status ());
		return host.Status ();
	}

	// A run that crashes on the first turn, through the continue popup to the game over.
	public static void CrashToGameOver (Host host)
	{
		Until (host, () => !CharacterManager.isAlive);
		Until (host, () => SceneManager.gameState == "Continue");
		host.Run ("click sceneManager HideContinuePopupAndGameOver");
		host.Run ("frames 30");
	}

	public static Transform Car => Managers.characterManager.charAnim.transform;

	// A run that ends at once and reaches the game over.
	public static void EndRun (Host host)
	{
		host.Run ("click sceneManager LoadGameOverFast");
		Until (host, () => SceneManager.clickable);
	}

	// Runs from the menu or the game over, each ended at once.
	public static void EndRuns (Host host, int runs)
	{
		for (int i = 0; i < runs; i++) {
			host.Run (SceneManager.gameState == "Menu" ? "click sceneManager LoadSceneFromMenu" : "click sceneManager LoadSceneFromGameOver");
			EndRun (host);
		}
	}

	// Holds a finger on the screen half that turns the car toward the road ahead (tap control).
	public static void Drive (Host host, int frames)
	{
		// The touched point is kept, so touch, move and release are sent only when it changes.
		string held = null;
		for (int i = 0; i < frames && CharacterManager.isAlive; i++) {
			Vector3 to = Ahead (0.5f) - Car.position, up = Car.up;
			// Signed angle from the car's up to the target, in degrees, positive to the left. For
			// example, up (0,1) and target (-1,1) give atan2(1, 1) = 45.
			float turn = Mathf.Abs (to.x) + Mathf.Abs (to.y) < 1e-4f ? 0 : (float)(Math.Atan2 (up.x * to.y - up.y * to.x, up.x * to.x + up.y * to.y) * 180 / Math.PI);
			// Within 5 degrees, no finger is held.
			string want = turn > 5 ? "200" : turn < -5 ? "880" : null;
			host.Run (want == held ? "frames 1" : want == null ? "release" : held == null ? $"touch {want} 900" : $"move {want} 900");
			held = want;
		}
	}

	// The point that far ahead of the car along the middle of the placed road.
	static Vector3 Ahead (float distance)
	{
		var points = new List<Vector3> ();
		var seen = new HashSet<Road> ();
		// Walks back from the last piece while pieces are in use. The seen set stops it if the
		// chain loops.
		for (Road road = RoadManager.lastRoad; road != null && RoadManager.usingRoads.Contains (road) && seen.Add (road); road = road.previousRoad) {
			points.Insert (0, road.nextPosTransform.position);
			// Pieces 4 and above are turns: (id - 4) % 8 picks the turn and (id - 4) / 8 its size.
			// For example, id 13 gives turn 1, size 1, and adds the corner point.
			if (road.roadID >= 4) {
				int a = Scene.Turns [(road.roadID - 4) % 8, 0];
				points.Insert (0, road.transform.position + Scene.Directions [a] * Scene.TurnSizes [(road.roadID - 4) / 8]);
			}
			points.Insert (0, road.transform.position);
		}
		Vector3 p = Car.position;
		for (int i = 0; i + 1 < points.Count; i++) {
			Vector3 a = points [i], d = points [i + 1] - a;
			float length = d.magnitude;
			// The car's projection onto this segment, clamped to its ends.
			float along = length == 0 ? 0 : Mathf.Clamp (((p.x - a.x) * d.x + (p.y - a.y) * d.y) / length, 0, length);
			Vector3 near = length == 0 ? a : a + d * (along / length);
			// The first segment within half the road width plus 0.05 of the car is the one it is
			// on.
			if (new Vector3 (p.x - near.x, p.y - near.y, 0).magnitude < Scene.RoadWidth / 2 + 0.05f) {
				float left = distance + along;
				for (int j = i; j + 1 < points.Count; j++) {
					float step = (points [j + 1] - points [j]).magnitude;
					if (left <= step) {
						return points [j] + (points [j + 1] - points [j]) * (left / step);
					}
					left -= step;
				}
				return points [points.Count - 1];
			}
		}
		// Off every segment, the target is one unit straight ahead.
		return p + Car.up;
	}
}
