/*
 * Checks how RoadManager places pieces. Most tests start a run with Play.Running and then either
 * drive with tap control or call the private generators through reflection. They then inspect the
 * shared static lists usingRoads and availableRoads.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class RoadTests
{
	// What RoadManager.Update does each time the road must grow.
	static void Generate (int count)
	{
		for (int i = 0; i < count; i++) {
			// The private method is looked up by name and called on the live manager with the
			// argument -1.
			typeof (RoadManager).GetMethod ("GenerateRoad", BindingFlags.NonPublic | BindingFlags.Instance).Invoke (Managers.roadManager, new object[] { -1 });
		}
	}

	/// <summary>
	/// Two pieces overlap when any bound object of one intersects any bound object of the other.
	/// </summary>
	static bool Overlap (Road a, Road b) => a.boundObjects.Any (x => b.boundObjects.Any (y => x.bounds.Intersects (y.bounds)));

	[Fact]
	public void PiecesAreGeneratedEndToEndAheadOfTheMovingCamera ()
	{
		Host host = Play.Running (taps: true);
		Managers.roadManager.level2 = 1000;
		Play.Drive (host, 60 * 12);

		Assert.True (CharacterManager.isAlive);
		Assert.True (RoadManager.roadGenerated > 12);
		Assert.NotEmpty (RoadManager.availableRoads);
		Road[] roads = RoadManager.usingRoads.ToArray ();
		// Only pieces whose previous piece is still in use are checked. Each one must begin within
		// 1e-4 of that piece's exit.
		foreach (Road road in roads.Where (r => RoadManager.usingRoads.Contains (r.previousRoad))) {
			Assert.True ((road.transform.position - road.previousRoad.nextPosTransform.position).magnitude < 1e-4f);
		}
		// Since j starts after i, each pair of pieces is compared only once.
		for (int i = 0; i < roads.Length; i++) {
			for (int j = i + 1; j < roads.Length; j++) {
				Assert.False (Overlap (roads [i], roads [j]), roads [i].roadID + " " + roads [j].roadID);
			}
		}
		Vector3 ahead = RoadManager.lastRoad.nextPosTransform.position - Camera.main.transform.position;
		// Only x and y are measured. The last exit must be at least distanceStartGen ahead of the
		// camera, with 0.1 of slack.
		Assert.True (new Vector2 (ahead.x, ahead.y).magnitude > Managers.roadManager.distanceStartGen - 0.1f);
		Vector3 moved = Camera.main.transform.position - CharacterManager.startPos;
		Assert.True (new Vector2 (moved.x, moved.y).magnitude > 5);
	}

	[Fact]
	public void ARunThatDoesNotSteerDiesOnTheEdge ()
	{
		Host host = Play.Running ();
		Play.Until (host, () => !CharacterManager.isAlive);
		Assert.InRange (Play.Car.position.y, 2, 2.5f);
		Assert.Equal ("Explode", host.Run ("print characterManager explodeCircleAnim"));
		Assert.Equal ("Shake", Managers.cameraManager.cameraAnim.lastTrigger);
		Assert.Equal (Managers.soundManager.crashSound, Managers.soundManager.effectSource.played.Last ());
		Play.Until (host, () => SceneManager.gameState == "Continue");
	}

	// Once the car has passed a piece's way out, the no-regret wall stands behind it.
	[Fact]
	public void TurningBackEndsTheRunOnTheNoRegretWall ()
	{
		Host host = Play.Ready (taps: true);
		// The second piece in use is followed. Its exit is saved before driving.
		Road first = RoadManager.usingRoads [1];
		Vector3 exit = first.nextPosTransform.position;
		// Drives one frame at a time until the piece's noRegret is no longer active, for at most
		// 600 frames.
		for (int i = 0; i < 600 && first.noRegret.isActive; i++) {
			Play.Drive (host, 1);
		}
		Assert.True ((exit - Managers.roadManager.noRegretColliderTransform.position).magnitude < 1e-4f);
		host.Run ("release");
		// Spinning the car half a turn points it back at the wall, and it must die within 60
		// frames.
		Play.Car.Rotate (0, 0, 180);
		Play.Until (host, () => !CharacterManager.isAlive, 60);
		Assert.Equal ("active", host.Run ("print characterManager wrongWayObj"));
	}

	[Fact]
	public void WhichPiecesComeDependsOnTheScore ()
	{
		Play.Running ();
		// Sets the score, generates 30 pieces and returns only the new ids. Pieces pile up across
		// calls, so each call counts from the current list length.
		int[] Ids (int score)
		{
			SceneManager.score = score;
			int from = RoadManager.usingRoads.Count;
			Generate (30);
			return RoadManager.usingRoads.Skip (from).Select (r => r.roadID).ToArray ();
		}
		// At score 0 only ids below 4 or from 20 come; at 200, ids 12 to 19 appear but 4 to 11 do
		// not; at 400, ids 4 to 11 appear.
		Assert.All (Ids (0), id => Assert.True (id < 4 || id >= 20));
		int[] level1 = Ids (200);
		Assert.All (level1, id => Assert.True (id < 4 || id >= 12));
		Assert.Contains (level1, id => id >= 12 && id < 20);
		Assert.Contains (Ids (400), id => id >= 4 && id < 12);
	}

	[Fact]
	public void ADeadEndTakesTheLastPieceBack ()
	{
		Play.Running ();
		Road last = RoadManager.lastRoad, before = last.previousRoad;
		// Moving the second piece just past the last exit blocks the next spot. One generation
		// step must then return the last piece to the pool.
		RoadManager.usingRoads [1].transform.position = last.nextPosTransform.position + Vector3.up * 0.3f;
		Generate (1);
		Assert.Same (before, RoadManager.lastRoad);
		Assert.DoesNotContain (last, RoadManager.usingRoads);
		Assert.Contains (last, RoadManager.availableRoads);
	}

	[Fact]
	public void ARoundRoadLoopsBackUnderItsBridge ()
	{
		Play.Running ();
		int from = RoadManager.usingRoads.Count;
		typeof (RoadManager).GetMethod ("GenerateRoundRoad", BindingFlags.NonPublic | BindingFlags.Instance).Invoke (Managers.roadManager, new object[] { true });
		Road[] loop = RoadManager.usingRoads.Skip (from).ToArray ();
		// Ids below 4 are kept and every other id becomes 0, so the ten loop pieces give this
		// pattern.
		Assert.Equal (new[] { 0, 0, 0, 1, 0, 2, 0, 3, 0, 0 }, loop.Select (r => r.roadID < 4 ? r.roadID : 0));
		// The pieces at positions 2, 4, 6 and 8 give (id - 4) % 8 values of 0, 3, 5 and 6. For
		// example, id 7 gives 3.
		Assert.Equal (new[] { 0, 3, 5, 6 }, new[] { 2, 4, 6, 8 }.Select (i => (loop [i].roadID - 4) % 8));
		Vector3 bridge = Managers.roadManager.overRoads [0].transform.position;
		Assert.Equal (loop [0].nextPosTransform.position, bridge);
		Road across = loop [7];
		// The eighth loop piece runs back at the bridge's height, and the bridge's x lies between
		// that piece's two ends.
		Assert.Equal (bridge.y, across.transform.position.y, 3);
		Assert.InRange (bridge.x, across.nextPosTransform.position.x, across.transform.position.x);
		Assert.True (RoadManager.roundRoadSpawned);
	}

	[Fact]
	public void ObstaclesComeOnlyOnStraightsPastTheScore ()
	{
		Play.Running ();
		// With the rate at 1 and no spacing, a score one below scoreToStartSpawnObstacle must
		// still give no obstacles.
		Managers.roadManager.obstacleRate = 1;
		Managers.roadManager.distanceBetweenObstacle = 0;
		SceneManager.score = Managers.roadManager.scoreToStartSpawnObstacle - 1;
		Generate (20);
		Assert.Empty (RoadManager.usingObstacles);

		SceneManager.score = Managers.roadManager.scoreToStartSpawnObstacle;
		Generate (20);
		Assert.NotEmpty (RoadManager.usingObstacles);
		// Each obstacle must sit within 1e-4 of an obstacle slot on a straight piece, that is, one
		// with id below 4.
		Assert.All (RoadManager.usingObstacles, o => Assert.Contains (RoadManager.usingRoads,
			r => r.roadID < 4 && r.obstaclePos.Any (p => (p.position - o.transform.position).magnitude < 1e-4f)));
	}
}
