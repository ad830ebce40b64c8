/*
 * Builds the whole game world in code before the game's scripts start. Build resets the engine and
 * every script's static fields, sets the screen, language and random seed, then creates each
 * manager object with its tuning values. Road pieces are made from an id alone: Shape works out
 * floor boxes, walls, gem places and way out, Piece turns them into objects, and Next lists which
 * ids may follow. Fill then gives any public reference still null a plain object, the two
 * game-over switches are wired, and Engine.Load hands over the finished scene. The order matters:
 * BuildScene reads startLine, and BuildRoads and BuildArena find objects BuildCar made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The game's scene, built in code as the loaded Unity scene would hold it: the objects that
// Managers finds, their references and tuning values, the road set, gems, shields and the arena.
public static class Scene
{
	/// <summary>
	/// Width of every road; half of it, 0.4, places side walls and side gem places.
	/// </summary>
	public const float RoadWidth = 0.8f;
	/// <summary>
	/// Length of each straight prefab; the start piece is built with length 2 instead.
	/// </summary>
	public const float StraightLength = 0.74f;
	/// <summary>
	/// Turn radius r for size k: 0.8, 1.2 and 1.6.
	/// </summary>
	public static readonly float[] TurnSizes = { 0.8f, 1.2f, 1.6f };
	/// <summary>
	/// A way is an index here: 0 up, 1 right, 2 down, 3 left; (way + 1) % 4 is the next one
	/// clockwise.
	/// </summary>
	public static readonly Vector3[] Directions = { Vector3.up, Vector3.right, Vector3.down, Vector3.left };
	// The turn 4 + 8k + t goes from Turns[t, 0] to Turns[t, 1].
	public static readonly int[,] Turns = { { 0, 1 }, { 0, 3 }, { 1, 0 }, { 1, 2 }, { 2, 1 }, { 2, 3 }, { 3, 0 }, { 3, 2 } };
	/// <summary>
	/// Thickness of each side wall box.
	/// </summary>
	const float Wall = 0.06f;
	/// <summary>
	/// Margin taken off each side of a bounds box, so each box is 0.1 smaller in width and height
	/// than its floor.
	/// </summary>
	const float Inside = 0.05f;

	// What the scene wires to each switch.
	public static readonly Dictionary<Toggle, Action> Wiring = new Dictionary<Toggle, Action> ();

	/// <summary>
	/// Lengths of the arrays Fill makes, looked up by field name; an array field not listed here
	/// gets length zero.
	/// </summary>
	static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int> {
		["charIcons"] = 28, ["carImgSprites"] = 28, ["carLightSprites"] = 28,
		["steeringWheelsSprites"] = 28, ["charPriceTexts"] = 17, ["charVideoCountTexts"] = 8,
		["charVideoWarningAnims"] = 8, ["charGameOverAnims"] = 3, ["menuObjs"] = 2, ["gameOverObjs"] = 2, ["sceneObjs"] = 2
	};

	public static void Build (SystemLanguage language, int seed)
	{
		// Engine and statics are reset first so a second Build starts like a fresh launch, and
		// Wiring is cleared so switches from an earlier build do not stay in it.
		Engine.Reset ();
		FreshStatics ();
		Wiring.Clear ();
		Screen.width = 1080;
		Screen.height = 1920;
		Application.systemLanguage = language;
		// Seeded before any object exists, so no script can draw a random number first.
		UnityEngine.Random.InitState (seed);

		// The Managers component is kept to be passed to Engine.Load at the end.
		var managers = new GameObject ("managers").AddComponent<Managers> ();
		new GameObject ("adsManager").AddComponent<AdsManager> ();
		new GameObject ("gameCenterManager").AddComponent<GameCenterManager> ();
		new GameObject ("iapManager").AddComponent<IAPManager> ();
		new GameObject ("socialManager").AddComponent<SocialManager> ();
		new GameObject ("soundManager").AddComponent<SoundManager> ();

		// Camera at z -10, in front of the play plane; the MainCamera tag is what Camera.main
		// finds, which ThemeManager uses.
		GameObject cameraObject = Make ("Main Camera", null, new Vector3 (0, -1, -10), Vector3.one);
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera> ();
		cameraObject.AddComponent<CameraManager> ().followSpeed = 6;

		// The start piece is a straight up of length 2 with roadID -1; placed at y -1.5 its way
		// out is at y 0.5.
		Road start = Piece (0, 2);
		start.name = "startRoad";
		start.roadID = -1;
		start.transform.position = new Vector3 (0, -1.5f, 0);
		// The start line sits 0.9 up the start piece, at world y -0.6, just ahead of the car at y
		// -1; crossing it sets isReady through StartTrigger.
		startLine = Make ("startLine", start.transform, new Vector3 (0, 0.9f, 0), new Vector3 (RoadWidth, 0.05f, 1), typeof (Animator), typeof (TextMesh), typeof (BoxCollider2D));
		startLine.GetComponent<BoxCollider2D> ().isTrigger = true;
		startLine.AddComponent<StartTrigger> ();
		// BuildCar must run before BuildRoads and BuildArena, which look up noRegretCollider and
		// characterManager by name.
		BuildCar ();
		SceneManager scene = BuildScene ();
		BuildRoads (start);
		BuildMissions ();
		BuildArena ();

		var localization = new GameObject ("localizationManager").AddComponent<LocalizationManager> ();
		// Read from Assets/Localization.csv beside the program; a missing file makes Build throw.
		localization.localizationFile = new TextAsset (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "Assets", "Localization.csv")));

		var bonus = new GameObject ("dailyBonusManager").AddComponent<DailyBonusManager> ();
		// Seven amounts, one per day.
		bonus.dailyBonusGems = new[] { 10, 20, 30, 40, 50, 60, 100 };
		bonus.popupDelay = 1.5f;

		var theme = new GameObject ("themeManager").AddComponent<ThemeManager> ();
		theme.roadColors = new[] { new Color (0.95f, 0.9f, 0.8f), new Color (0.8f, 0.9f, 1f), new Color (1f, 0.85f, 0.85f) };
		theme.bgColors = new[] { new Color (0.3f, 0.6f, 0.4f), new Color (0.2f, 0.3f, 0.6f), new Color (0.6f, 0.3f, 0.3f) };

		var modes = new GameObject ("gameModeManager").AddComponent<GameModeManager> ();

		// Only MonoBehaviours on these named objects are filled, each of which Build has made;
		// other objects keep their nulls.
		foreach (string name in new[] { "sceneManager", "characterManager", "Main Camera", "soundManager", "roadManager", "missionManager", "dailyBonusManager", "gameModeManager" }) {
			foreach (MonoBehaviour c in GameObject.Find (name).GetComponents<MonoBehaviour> ()) {
				Fill (c, null);
			}
		}
		// The mission bar is filled with itself as parent, so its plain children sit under its
		// transform.
		Fill (missionBar, missionBar.transform);
		// Shown on the game overs that offer a gift.
		scene.btnGiftAnim.gameObject.SetActive (false);
		// Must follow Fill: the two toggles are plain objects Fill made, and a null key would
		// throw here.
		Wiring [modes.arenaToggle] = modes.SetMode;
		Wiring [modes.tapToggle] = modes.SetControlMode;

		// Called last, once every object and reference exists.
		Engine.Load (managers);
	}

	/// <summary>
	/// The scripts' static field values taken on the first Build, keyed by field.
	/// </summary>
	static Dictionary<FieldInfo, object> firstStatics;

	// A new start of the app: the scripts' static fields as they were when the program started.
	static void FreshStatics ()
	{
		// Every Build after the first writes the saved values back and takes no new snapshot.
		if (firstStatics != null) {
			foreach (KeyValuePair<FieldInfo, object> first in firstStatics) {
				first.Key.SetValue (null, first.Value);
			}
			return;
		}
		firstStatics = new Dictionary<FieldInfo, object> ();
		// RunClassConstructor runs each type's static initializers before reading, so the snapshot
		// holds initialized values; generic type definitions, constants and readonly fields are
		// left out.
		foreach (Type t in typeof (Managers).Assembly.GetTypes ().Where (t => !t.IsGenericTypeDefinition)) {
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor (t.TypeHandle);
			foreach (FieldInfo f in t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where (f => !f.IsLiteral && !f.IsInitOnly)) {
				firstStatics [f] = f.GetValue (null);
			}
		}
	}

	// Every public reference the scene leaves empty gets a plain object of its type.
	static void Fill (Component c, Transform parent)
	{
		// Only public instance fields that are null are filled, so values Build has already set
		// are kept.
		foreach (FieldInfo f in c.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance).Where (f => f.GetValue (c) == null)) {
			f.SetValue (c, Plain (f.FieldType, f.Name, parent));
		}
	}

	static object Plain (Type t, string name, Transform parent)
	{
		if (t.IsArray) {
			// Elements are named after the field with their index, such as charIcons0 to
			// charIcons27.
			var array = Array.CreateInstance (t.GetElementType (), ArrayLengths.GetValueOrDefault (name));
			for (int i = 0; i < array.Length; i++) {
				array.SetValue (Plain (t.GetElementType (), name + i, parent), i);
			}
			return array;
		}
		if (t == typeof (GameObject) || typeof (Component).IsAssignableFrom (t)) {
			// A RectTransform has to be requested when the object is made, so it has one instead
			// of a plain Transform.
			var go = new GameObject (name, t == typeof (RectTransform) ? new[] { t } : Type.EmptyTypes);
			go.transform.SetParent (parent, false);
			if (t == typeof (GameObject)) {
				return go;
			}
			// A Transform field gets the new object's own transform; any other component type is
			// added to it.
			Component c = typeof (Transform).IsAssignableFrom (t) ? go.transform : go.AddComponent (t);
			if (c is Collider2D plain) {
				// Placeholder colliders are switched off so they never touch the car.
				plain.enabled = false;
			}
			return c;
		}
		// Other Unity object types are made with their parameterless constructor; every other type
		// stays null.
		return typeof (UnityEngine.Object).IsAssignableFrom (t) ? Activator.CreateInstance (t) : null;
	}

	static GameObject Make (string name, Transform parent, Vector3 position, Vector3 scale, params Type[] components)
	{
		var go = new GameObject (name, components);
		go.transform.SetParent (parent, false);
		go.transform.localPosition = position;
		go.transform.localScale = scale;
		return go;
	}

	/// <summary>
	/// Every box gets a BoxCollider2D, a trigger unless told otherwise; when T is that collider the
	/// existing one is returned rather than a second added.
	/// </summary>
	static T Box<T> (string name, Transform parent, Vector3 position, Vector3 scale, bool trigger = true) where T : Component
	{
		GameObject go = Make (name, parent, position, scale, typeof (BoxCollider2D));
		go.GetComponent<BoxCollider2D> ().isTrigger = trigger;
		return typeof (T) == typeof (BoxCollider2D) ? go.GetComponent<T> () : go.AddComponent<T> ();
	}

	static void BuildCar ()
	{
		// The car starts at (0, -1) and is kinematic, so only scripts move it.
		GameObject car = Make ("characterManager", null, new Vector3 (0, -1, 0), new Vector3 (0.16f, 0.3f, 1), typeof (Animator), typeof (BoxCollider2D), typeof (Rigidbody2D));
		car.tag = "Character";
		CharacterManager cm = car.AddComponent<CharacterManager> ();
		cm.charAnim = car.GetComponent<Animator> ();
		cm.carCollider = car.GetComponent<BoxCollider2D> ();
		cm.carCollider.isTrigger = true;
		cm.carRigidBody2D = car.GetComponent<Rigidbody2D> ();
		cm.carRigidBody2D.isKinematic = true;
		cm.shadowOffset = 0.05f;
		cm.minSpeed = 1.2f;
		cm.maxSpeed1 = 1.8f;
		cm.maxSpeed2 = 2.4f;
		cm.speedStep1 = 0.05f;
		cm.speedStep2 = 0.03f;
		cm.timeToStartSpeedUp = 20;
		cm.wheelRect = Make ("wheelRect", null, new Vector3 (0, -600, 0), Vector3.one, typeof (RectTransform)).GetComponent<RectTransform> ();
		cm.angleMultiplier = 1;
		cm.rotateLerpSpeed = 5;
		cm.maxAngle = 80;
		cm.maxAngleWhenRelease = 20;
		cm.wheelReturnLerpSpeed = 8;
		cm.rotAngleTap = 600;
		cm.charPrice = 100;
		cm.protectTime = 2;
		cm.protectTimeArena = 3;
		cm.stepBackDistance = 0.15f;
		cm.lockIconRects = new RectTransform[28];
		for (int i = 0; i < 28; i++) {
			// Icons are laid 100 apart along x; the first gets zero scale, the rest one.
			cm.lockIconRects [i] = Make ("lockIcon" + i, null, new Vector3 (i * 100, 0, 0), i == 0 ? Vector3.zero : Vector3.one, typeof (RectTransform)).GetComponent<RectTransform> ();
		}
		cm.charUFOLockIconRect = Make ("charUFOLockIcon", null, new Vector3 (2800, 0, 0), Vector3.one, typeof (RectTransform)).GetComponent<RectTransform> ();

		// The no-regret wall, a little behind its point, and the wrong-way sign.
		Transform noRegret = Make ("noRegretCollider", null, Vector3.zero, Vector3.one).transform;
		// One box, 0.2 wider than the road and 0.5 below its parent, serves as both the left and
		// the right wrong-way collider.
		BoxCollider2D wrongWay = Box<BoxCollider2D> ("wrongWay", noRegret, new Vector3 (0, -0.5f, 0), new Vector3 (RoadWidth + 0.2f, 0.05f, 1));
		wrongWay.gameObject.AddComponent<NoRegretCollider> ();
		cm.wrongWayLeftCollider = wrongWay;
		cm.wrongWayRightCollider = wrongWay;
	}

	static SceneManager BuildScene ()
	{
		var sm = new GameObject ("sceneManager").AddComponent<SceneManager> ();
		// Needs startLine, which Build makes before calling this.
		sm.startTriggerAnim = startLine.GetComponent<Animator> ();
		sm.startTextMesh = startLine.GetComponent<TextMesh> ();
		sm.countDownTime = 3;
		sm.gemEarnPerVideo = 10;
		sm.maxGift = 100;
		sm.minGift = 40;
		sm.maxTimeForSplash = 3;
		sm.timeFor1Point = 0.1f;
		return sm;
	}

	static GameObject startLine;
	static MissionBarGUI missionBar;

	static void BuildRoads (Road start)
	{
		var rm = new GameObject ("roadManager").AddComponent<RoadManager> ();
		rm.startRoadSegment = start;
		rm.roadPrefabs = new Road[28];
		rm.overlapRoads = new OverlapRoad[28];
		for (int id = 0; id < 28; id++) {
			// 28 pieces: ids 0 to 3 straights and 4 to 27 turns; each is made an asset through
			// Engine.MakeAsset.
			rm.roadPrefabs [id] = Piece (id, StraightLength);
			Engine.MakeAsset (rm.roadPrefabs [id].gameObject);
			// Overlap roads are parked far below, at y -68.
			rm.overlapRoads [id] = Make ("overlapRoad" + id, null, Vector3.down * 68, Vector3.one).AddComponent<OverlapRoad> ();
			var floor = new List<(Vector3, Vector3)> ();
			// Only the floor boxes are needed; walls, gem places and way out are discarded.
			Shape (id, StraightLength, floor, new List<(Vector3, Vector3)> (), new List<Vector3> (), out _, out _);
			rm.overlapRoads [id].overlapBounds = Bounds (rm.overlapRoads [id].transform, floor);
		}
		// Turn t in each of the three sizes: segments(0) is 4, 12, 20, each going up then right as
		// Turns[0] gives.
		int[] segments (int t) => new[] { 4 + t, 12 + t, 20 + t };
		rm.upRightSegments = segments (0);
		rm.upLeftSegments = segments (1);
		rm.rightUpSegments = segments (2);
		rm.rightDownSegments = segments (3);
		rm.downRightSegments = segments (4);
		rm.downLeftSegments = segments (5);
		rm.leftUpSegments = segments (6);
		rm.leftDownSegments = segments (7);

		rm.overRoads = new OverRoad[3];
		for (int i = 0; i < 3; i++) {
			// Bridges are parked far below, like the overlap roads.
			rm.overRoads [i] = Box<OverRoad> ("overRoad" + i, null, Vector3.down * 68, new Vector3 (RoadWidth, RoadWidth, 1));
			rm.overRoads [i].roadSprite = Make ("bridge", rm.overRoads [i].transform, Vector3.zero, Vector3.one, typeof (SpriteRenderer)).GetComponent<SpriteRenderer> ();
		}
		rm.gems = new Gem[10];
		for (int i = 0; i < rm.gems.Length; i++) {
			// Gems and shields are parked away from the roads until placed.
			rm.gems [i] = Box<Gem> ("gem" + i, null, (Vector3.left + Vector3.down) * 86, new Vector3 (0.2f, 0.2f, 1));
			rm.gems [i].anim = rm.gems [i].gameObject.AddComponent<Animator> ();
		}
		rm.shields = new Shield[3];
		for (int i = 0; i < rm.shields.Length; i++) {
			rm.shields [i] = Box<Shield> ("shield" + i, null, Vector3.down * 128, new Vector3 (0.2f, 0.2f, 1));
			rm.shields [i].anim = rm.shields [i].gameObject.AddComponent<Animator> ();
		}
		// A thin box half the road wide, made an asset to serve as the obstacle prefab.
		GameObject obstacle = Make ("obstacle", null, Vector3.zero, new Vector3 (0.1f, RoadWidth / 2, 1), typeof (SpriteRenderer), typeof (BoxCollider2D));
		obstacle.GetComponent<BoxCollider2D> ().isTrigger = true;
		obstacle.AddComponent<RoadCollider> ().spriteRenderer = obstacle.GetComponent<SpriteRenderer> ();
		Engine.MakeAsset (obstacle);
		rm.obstaclePrefab = obstacle;
		// Made by BuildCar, which has to have run already.
		rm.noRegretColliderTransform = GameObject.Find ("noRegretCollider").transform;

		rm.distanceStartGen = 7;
		rm.distanceStopGen = 9;
		rm.overRoadAlpha = 0.6f;
		rm.roadScaleFactor = 1;
		rm.distanceToKillRoad = -12;
		rm.minStraightRoadLength = 0.8f;
		rm.maxStraightRoadLength = 2.2f;
		rm.minRoundRoadSize = 1.2f;
		rm.maxRoundRoadSize = 2;
		rm.roundRoadRate = 0.3f;
		rm.startRoundLength = 1;
		rm.level0 = 100;
		rm.level1 = 300;
		rm.level2 = 12;
		rm.gemRate = 0.5f;
		rm.roadToStartSpawnGem = 3;
		rm.gemTimeDisappear = 0.05f;
		rm.shieldRate = 0.15f;
		rm.roadToStartSpawnShield = 8;
		rm.minRoadCountToSpawnShield = 8;
		rm.obstacleRate = 0.4f;
		rm.scoreToStartSpawnObstacle = 150;
		rm.distanceBetweenObstacle = 3;
	}

	// A road piece: 0-3 straight up, right, down, left; 4 + 8k + t the turn t of size k (see Turns).
	static Road Piece (int id, float length)
	{
		// The piece's way in is at its local origin.
		GameObject go = Make ("road" + id, null, Vector3.zero, Vector3.one, typeof (SpriteRenderer));
		Road road = go.AddComponent<Road> ();
		road.roadID = id;
		road.roadSpriteRenderer = go.GetComponent<SpriteRenderer> ();
		var floor = new List<(Vector3, Vector3)> ();
		var walls = new List<(Vector3 at, Vector3 size)> ();
		var gems = new List<Vector3> ();
		Shape (id, length, floor, walls, gems, out Vector3 exit, out int way);

		// A straight across carries its side walls on its over-road sprite, shown when the car
		// drives in at its way in: a round road's crossing goes over it before that.
		Transform wallParent = go.transform;
		// Only straights right and left get the wayIn box, a thin strip across the road 0.03 in
		// from its way in.
		if (id == 1 || id == 3) {
			GameObject wallSet = Make ("walls", go.transform, Vector3.zero, Vector3.one, typeof (SpriteRenderer));
			road.roadOver = Box<OverRoad> ("wayIn", go.transform, Directions [id] * 0.03f, Size (Directions [id], 0.06f, RoadWidth));
			road.roadOver.roadSprite = wallSet.GetComponent<SpriteRenderer> ();
			wallParent = wallSet.transform;
		}
		// For ids 1 and 3 the wall colliders go under the walls object, otherwise under the piece
		// itself.
		road.allColliders = walls.Select (w => Box<RoadCollider> ("wall", wallParent, w.at, w.size).GetComponent<Collider2D> ()).ToArray ();
		road.boundObjects = Bounds (go.transform, floor);
		road.gemPoses = gems.Select (p => Make ("gemPos", go.transform, p, Vector3.one).transform).ToArray ();
		// Only straights get obstacle places: the two side gem places, skipping the middle one.
		road.obstaclePos = id < 4 ? road.gemPoses.Skip (1).ToArray () : new Transform[0];
		road.nextPosTransform = Make ("nextPos", go.transform, exit, Vector3.one).transform;
		road.nextDirection = way;
		road.noRegret = Box<NoRegretPlacement> ("noRegret", go.transform, exit, new Vector3 (RoadWidth, 0.05f, 1));
		// The strip is made across an upward road and turned -90 degrees per way, so for way 1,
		// right, it stands upright across a road heading right.
		road.noRegret.transform.localRotation = Quaternion.Euler (0, 0, -90 * way);
		// Level 0 allows only size 2 turns, level 1 sizes 1 and 2, normal all sizes; the straight
		// on is always allowed.
		road.nextLevel0Roads = Next (way, 2);
		road.nextLevel1Roads = Next (way, 1);
		road.nextNormalRoads = Next (way, 0);
		// Ids 12 to 19 are the size 1 turns, the only pieces with a second sprite; ThemeManager
		// colours it.
		road.roadSpriteRenderers2 = id >= 12 && id <= 19
			? new[] { Make ("roadSprite2", go.transform, Vector3.zero, Vector3.one, typeof (SpriteRenderer)).GetComponent<SpriteRenderer> () }
			: new SpriteRenderer[0];
		return road;
	}

	// The floor boxes, side walls, gem places and way out of a piece, with its way in at the origin.
	static void Shape (int id, float length, List<(Vector3, Vector3)> floor, List<(Vector3, Vector3)> walls, List<Vector3> gems, out Vector3 exit, out int way)
	{
		float hw = RoadWidth / 2;
		if (id < 4) {
			// For id 0 of length 0.74: middle (0, 0.37), way out (0, 0.74), a floor 0.8 by 0.74,
			// and walls at x 0.4 and -0.4.
			Vector3 d = Directions [id], side = Directions [(id + 1) % 4], middle = d * (length / 2);
			way = id;
			exit = d * length;
			floor.Add ((middle, Size (d, length, RoadWidth)));
			walls.Add ((middle + side * hw, Size (d, length, Wall)));
			walls.Add ((middle - side * hw, Size (d, length, Wall)));
			// The middle, then a quarter road width, 0.2, to each side.
			gems.AddRange (new[] { middle, middle + side * (hw / 2), middle - side * (hw / 2) });
			return;
		}
		// For id 13: t 1, r 1.2, a up, b left, so the way out is (-1.2, 1.2) and the way is 3.
		int t = (id - 4) % 8;
		float r = TurnSizes [(id - 4) / 8];
		Vector3 a = Directions [Turns [t, 0]], b = Directions [Turns [t, 1]];
		way = Turns [t, 1];
		exit = a * r + b * r;
		// The first leg runs along a from 0 to r + hw, the second along b from hw to r; with r 1.2
		// that is 1.6 long centred at 0.8, then 0.8 long centred at 0.8.
		floor.Add ((a * ((r + hw) / 2), Size (a, r + hw, RoadWidth)));
		floor.Add ((a * r + b * ((r + hw) / 2), Size (b, r - hw, RoadWidth)));
		// The outer wall pair sits on the -b side of the first leg and beyond r + hw along a; the
		// inner pair on the +b side and at r - hw, each shorter.
		walls.Add ((a * ((r + hw) / 2) - b * hw, Size (a, r + hw, Wall)));
		walls.Add ((a * (r + hw) + b * ((r - hw) / 2), Size (b, r + hw, Wall)));
		walls.Add ((a * ((r - hw) / 2) + b * hw, Size (a, r - hw, Wall)));
		walls.Add ((a * (r - hw) + b * ((r + hw) / 2), Size (b, r - hw, Wall)));
		// Halfway up the first leg, and midway along the second.
		gems.AddRange (new[] { a * (r / 2), a * r + b * ((r + hw) / 2) });
	}

	/// <summary>
	/// Boxes are axis-aligned: along a horizontal way the length goes in x, otherwise in y.
	/// </summary>
	static Vector3 Size (Vector3 along, float length, float across) =>
		along.x != 0 ? new Vector3 (length, across, 1) : new Vector3 (across, length, 1);

	// A little inside the piece, so that neighbours do not count as overlapping.
	static SpriteRenderer[] Bounds (Transform parent, List<(Vector3 at, Vector3 size)> floor) =>
		floor.Select (f => Make ("bound", parent, f.at, f.size - new Vector3 (2 * Inside, 2 * Inside, 0), typeof (SpriteRenderer)).GetComponent<SpriteRenderer> ()).ToArray ();

	// What may follow a way out: the straight on, and the turns from it of sizes k and up, none heading down.
	static int[] Next (int way, int smallest)
	{
		// For way 0 and smallest 2 the turns from up are t 0 and 1, giving {0, 20, 21}; for way 1
		// turn t 3 ends heading down and is dropped, giving {1, 22}.
		var next = new List<int> { way };
		for (int k = smallest; k < TurnSizes.Length; k++) {
			for (int t = 0; t < 8; t++) {
				if (Turns [t, 0] == way && Turns [t, 1] != 2) {
					next.Add (4 + 8 * k + t);
				}
			}
		}
		return next.ToArray ();
	}

	static void BuildMissions ()
	{
		var mm = new GameObject ("missionManager").AddComponent<MissionManager> ();
		mm.missionStrings = new[] {
			"Score 20 in one run", "Collect 2 gems in one run", "Score 150 in total", "Collect 2 gems in 2 runs",
			"Collect 5 gems in total", "Score 30 in 3 runs", "Collect 2 gems in 2 runs in a row", "Score 30 in 3 runs in a row",
			"Collect 3 gems in one run", "Collect 10 gems in total", "Score 60 in one run", "Collect 3 gems in 3 runs"
		};
		// Mission arrays are read by the same index; all four hold twelve entries.
		mm.missionTargetNumbers = new[] { 1, 1, 150, 2, 5, 3, 2, 3, 1, 10, 1, 3 };
		mm.missionPointNumbers = new[] { 20, 2, 150, 2, 5, 30, 2, 30, 3, 10, 60, 3 };
		mm.missionRewardGems = new[] { 20, 20, 30, 30, 30, 40, 40, 40, 50, 50, 60, 60 };
		mm.visibleMissionCount = 5;
		mm.missionBarGap = 198;
		mm.startSkipCost = 50;
		mm.skipCostIncrement = 25;
		mm.finishedMissionBarColor = new Color (0.4f, 0.8f, 0.4f);
		mm.currentMissionBarColor = new Color (1f, 0.8f, 0.2f);
		mm.nextMissionBarColor = new Color (0.6f, 0.6f, 0.6f);
		mm.skipColor = new Color (0.8f, 0.4f, 0.4f);
		mm.darkColor = new Color (0.2f, 0.2f, 0.2f);

		// Made once as the mission bar prefab and filled by Build after this returns.
		missionBar = Make ("missionBar", null, Vector3.zero, Vector3.one, typeof (RectTransform)).AddComponent<MissionBarGUI> ();
		missionBar.missionBarRectTransform = (RectTransform)missionBar.transform;
		// The claim button sits 820 along x inside the bar.
		GameObject claim = Make ("0", missionBar.transform, new Vector3 (820, 0, 0), Vector3.one, typeof (RectTransform), typeof (Button));
		missionBar.claimBtnRectTransform = (RectTransform)claim.transform;
		missionBar.btnClaim = claim.GetComponent<Button> ();
		mm.missionBarGUIPrefab = missionBar;
	}

	// The arena beside the road: its walls, its start point, the secret chamber, and two enemies.
	static void BuildArena ()
	{
		// The arena lies 60 to the right of the road start, boxed in by four walls around a 6 by
		// 10 area.
		Transform arena = Make ("theArena", null, new Vector3 (60, 0, 0), Vector3.one).transform;
		var walls = new List<Collider2D> ();
		foreach ((Vector3 at, Vector3 size) in new[] { (new Vector3 (-3, 0, 0), new Vector3 (0.1f, 10, 1)), (new Vector3 (3, 0, 0), new Vector3 (0.1f, 10, 1)),
			(new Vector3 (0, 5, 0), new Vector3 (6, 0.1f, 1)), (new Vector3 (0, -5, 0), new Vector3 (6, 0.1f, 1)) }) {
			walls.Add (Box<RoadCollider> ("arenaWall", arena, at, size).GetComponent<Collider2D> ());
		}
		// walls[3] is the bottom wall, at local y -5; Arena.Init switches it off.
		arena.gameObject.AddComponent<Arena> ().arenaCollider = walls [3];
		Box<SecretChamber> ("secretChamber", arena, new Vector3 (2.3f, 4.3f, 0), new Vector3 (0.6f, 0.6f, 1));

		var enemies = new GameObject ("enemyManager").AddComponent<EnemyManager> ();
		enemies.speed = 0.3f;
		enemies.enemies = new Transform[2];
		enemies.enemyStartPoints = new Transform[2];
		for (int i = 0; i < 2; i++) {
			// Enemies start at world x 57.5 and 62.5, 2.5 either side of the arena centre near its
			// bottom, and are not parented to it.
			var at = new Vector3 (57.5f + 5 * i, -4.5f, 0);
			enemies.enemies [i] = Box<RoadCollider> ("enemy" + i, null, at, new Vector3 (0.3f, 0.3f, 1)).transform;
			enemies.enemyStartPoints [i] = Make ("enemyStart" + i, null, at, Vector3.one).transform;
			// The enemies join the wall list, so the car's arena colliders are four walls and two
			// enemies.
			walls.Add (enemies.enemies [i].GetComponent<Collider2D> ());
		}
		CharacterManager cm = GameObject.Find ("characterManager").GetComponent<CharacterManager> ();
		cm.arenaColliders = walls.ToArray ();
		// At world (60, -3.5), near the arena's bottom wall.
		cm.arenaStartPosTransform = Make ("arenaStartPos", arena, new Vector3 (0, -3.5f, 0), Vector3.one).transform;
	}
}
