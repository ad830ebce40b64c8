/*
 * Drives the arena mode through Host commands and Play helpers: a full arena run from its start to
 * its game over and back to the normal mode, the mode switches read back after a restart, and the
 * secret chamber that unlocks the special car. PlayerPrefs is a static in-memory dictionary that
 * Engine.Reset leaves alone, so switches and unlocks outlive a restart.
 */
using UnityEngine;
using Xunit;

public class ArenaTests
{
	/// <summary>
	/// One normal run is ended first so that the arena is entered from a game over. Flipping
	/// arenaToggle sets GameModeManager.gameMode to 1, the value Arena.Init compares with ARENA,
	/// and LoadSceneFromGameOver then starts the arena run.
	/// </summary>
	static Host ArenaRun ()
	{
		Host host = Play.AtMenu ();
		Play.EndRuns (host, 1);
		host.Run ("toggle gameModeManager arenaToggle");
		host.Run ("click sceneManager LoadSceneFromGameOver");
		return host;
	}

	[Fact]
	public void AnArenaRunFromStartToItsEnd ()
	{
		Host host = ArenaRun ();
		Assert.True (Managers.arena.gameObject.activeSelf);
		// An arena run starts at its own start point with a single road segment in use, where a
		// normal run uses four.
		Assert.Equal (Managers.characterManager.arenaStartPosTransform.position, Play.Car.position);
		Assert.Single (RoadManager.usingRoads);
		Assert.True (CharacterManager.protectMode);
		Assert.False (Managers.characterManager.carCollider.isTrigger);
		Assert.All (Managers.characterManager.arenaColliders, c => Assert.False (c.isTrigger));
		// Ten frames are enough for the car to become ready, and the arena collider is switched on
		// at that same moment.
		host.Run ("frames 10");
		Assert.True (CharacterManager.isReady);
		Assert.True (Managers.arena.arenaCollider.enabled);

		// After 90 more frames the shield blinks as a warning; 90 frames later protect mode has
		// ended and the arena walls have turned into triggers.
		host.Run ("frames 90");
		Assert.Equal ("Blink", Managers.characterManager.shieldAnim.lastTrigger);
		host.Run ("frames 90");
		Assert.False (CharacterManager.protectMode);
		Assert.All (Managers.characterManager.arenaColliders, c => Assert.True (c.isTrigger));
		// The enemy's position is kept before the crash so that the check below can see it moved
		// more than half a unit.
		Vector3 enemy = Managers.enemyManager.enemies [0].position;
		Play.CrashToGameOver (host);
		Assert.True ((Managers.enemyManager.enemies [0].position - enemy).magnitude > 0.5f);
		Assert.Single (RoadManager.usingRoads);
		Assert.True (SceneManager.score > 0);
		// The arena keeps its best score under HiScore2 and leaves the normal mode's HiScore at 0.
		Assert.Equal (SceneManager.score, PlayerPrefs.GetInt ("HiScore2"));
		Assert.Equal (0, PlayerPrefs.GetInt ("HiScore"));
		Assert.Equal ("NEW RECORD", Managers.sceneManager.newBestText.text);

		// Flipping the toggle again sets gameMode back to 0, so the next load hides the arena and
		// its enemy and restores the normal start with four road segments.
		host.Run ("toggle gameModeManager arenaToggle");
		host.Run ("click sceneManager LoadSceneFromGameOver");
		Assert.False (Managers.arena.gameObject.activeSelf);
		Assert.False (Managers.enemyManager.enemies [0].gameObject.activeSelf);
		Assert.Equal (CharacterManager.startPos, Play.Car.position);
		Assert.Equal (4, RoadManager.usingRoads.Count);
		Assert.Equal (0, Managers.roadManager.startRoadSegment.transform.position.x);
	}

	[Fact]
	public void TheModeSwitchesAreKeptAndReadBack ()
	{
		Host host = Play.Fresh ();
		host.Run ("toggle gameModeManager arenaToggle");
		host.Run ("toggle gameModeManager tapToggle");
		Assert.Equal ((1, 1), (GameModeManager.gameMode, GameModeManager.controlMode));

		// The restart reads both switches back from PlayerPrefs and sets the two toggles to match.
		Host.Start (SystemLanguage.English, 1);
		Assert.Equal ((1, 1), (GameModeManager.gameMode, GameModeManager.controlMode));
		Assert.True (Managers.gameModeManager.arenaToggle.isOn && Managers.gameModeManager.tapToggle.isOn);
	}

	// Driving into the secret chamber in the arena unlocks the special car.
	[Fact]
	public void TheSecretChamberUnlocksTheSpecialCar ()
	{
		Host host = ArenaRun ();
		// The special car is still locked here, so selecting it only blinks its warning.
		host.Run ("click characterManager SelectSpecialCharacter");
		Assert.Equal ("Blink", Managers.characterManager.charUFOWarningAnim.lastTrigger);
		// One unit above the car puts the chamber's bounds over the car's, so the engine's overlap
		// check reports the contact during the next frames.
		Managers.secretChamber.transform.position = Play.Car.position + Vector3.up;
		host.Run ("frames 60");
		Assert.Equal (1, PlayerPrefs.GetInt ("SpecialCharUnlocked"));
		Assert.Equal (999, PlayerPrefs.GetInt ("CurrentCharacter"));
		Assert.False (Managers.secretChamber.gameObject.activeSelf);
		Assert.Equal (Managers.characterManager.charUFOSprite, Managers.characterManager.carImgSprite.sprite);
	}
}
