/*
 * Gives every script global access to the game's manager components through static fields that are
 * filled once when this component wakes. Each manager is located by the exact name of its scene
 * GameObject, so renaming or removing one of those objects breaks the lookup.
 */
using UnityEngine;

public class Managers : MonoBehaviour {
	/// <summary>
	/// These statics are shared by all instances and stay null until Awake runs, so code reading
	/// them earlier, such as another object's Awake, may see null.
	/// </summary>
	public static AdsManager adsManager;
	public static GameCenterManager gameCenterManager;
	public static IAPManager iapManager;
	public static SceneManager sceneManager;
	public static SocialManager socialManager;
	public static SoundManager soundManager;
	public static CharacterManager characterManager;
	public static CameraManager cameraManager;
	public static RoadManager roadManager;
	public static ThemeManager themeManager;
	public static MissionManager missionManager;
	public static DailyBonusManager dailyBonusManager;
	public static LocalizationManager localizationManager;
	public static SecretChamber secretChamber;
	public static GameModeManager gameModeManager;
	public static EnemyManager enemyManager;
	public static Arena arena;

	/// <summary>
	/// GameObject.Find only sees active objects; if a name is not found it returns null, and the
	/// chained GetComponent call then throws, so the remaining fields stay unassigned.
	/// </summary>
	void Awake () {
		adsManager = GameObject.Find("adsManager").GetComponent<AdsManager>();
		gameCenterManager = GameObject.Find("gameCenterManager").GetComponent<GameCenterManager>();
		iapManager = GameObject.Find("iapManager").GetComponent<IAPManager>();
		sceneManager = GameObject.Find("sceneManager").GetComponent<SceneManager>();
		socialManager = GameObject.Find("socialManager").GetComponent<SocialManager>();
		soundManager = GameObject.Find("soundManager").GetComponent<SoundManager>();
		characterManager = GameObject.Find("characterManager").GetComponent<CharacterManager>();
		// The camera manager is looked up by the camera object's name rather than a manager-named
		// object.
		cameraManager = GameObject.Find("Main Camera").GetComponent<CameraManager>();
		roadManager = GameObject.Find("roadManager").GetComponent<RoadManager>();
		themeManager = GameObject.Find("themeManager").GetComponent<ThemeManager>();
		missionManager = GameObject.Find("missionManager").GetComponent<MissionManager>();
		dailyBonusManager = GameObject.Find("dailyBonusManager").GetComponent<DailyBonusManager>();
		localizationManager = GameObject.Find("localizationManager").GetComponent<LocalizationManager>();
		secretChamber = GameObject.Find("secretChamber").GetComponent<SecretChamber>();
		gameModeManager = GameObject.Find("gameModeManager").GetComponent<GameModeManager>();
		enemyManager = GameObject.Find("enemyManager").GetComponent<EnemyManager>();
		// The arena object is named "theArena", unlike the other lookups that match their field
		// names.
		arena = GameObject.Find("theArena").GetComponent<Arena>();
	}
}
