/*
 * Checks the start of a run and its steering. Runs are started through Play, input is sent to the
 * Host as touch, move and release commands, and the car's position and z rotation are then read.
 */
using UnityEngine;
using Xunit;

public class RunTests
{
	[Fact]
	public void ARunStartsAndCountsOnceTheCarCrossesTheStartLine ()
	{
		Host host = Play.Running ();
		Assert.Equal ("Scene", SceneManager.gameState);
		Assert.True (Managers.soundManager.engineSource.isPlaying);
		Assert.Equal (Managers.themeManager.bgColors [ThemeManager.currentTheme], Camera.main.backgroundColor);
		Assert.Equal ("START", Managers.sceneManager.startTextMesh.text);

		// Ten frames in, the car has not crossed the start line, so the score is still 0.
		host.Run ("frames 10");
		Assert.False (CharacterManager.isReady);
		Assert.Equal (0, SceneManager.score);
		Assert.True (Play.Car.position.y > -1);

		Play.Until (host, () => CharacterManager.isReady);
		host.Run ("frames 60");
		// Sixty frames after the start line, the score must be between 9 and 11.
		Assert.InRange (SceneManager.score, 9, 11);
		Assert.Equal ("Disappear", host.Run ("print sceneManager startTriggerAnim"));
		Assert.InRange (Camera.main.transform.position.y, Play.Car.position.y - 0.5f, Play.Car.position.y);
	}

	// A finger drawn around the wheel: counter-clockwise turns left, clockwise right.
	[Fact]
	public void TheWheelTurnsTheCar ()
	{
		Host host = Play.Ready ();
		// The touch starts 200 pixels right of (540, 360), the centre that Arc circles, so it sits
		// at 0 degrees on the arc.
		host.Run ("touch 740 360");
		for (int degrees = 10; degrees <= 60; degrees += 10) {
			host.Run (Arc (degrees));
		}
		Assert.InRange (Managers.characterManager.steeringWheelTransform.eulerAngles.z, 50, 70);
		float left = Play.Car.eulerAngles.z;
		Assert.InRange (left, 10, 90);

		// Sweeping back from 50 to -60 degrees reverses the finger to clockwise.
		for (int degrees = 50; degrees >= -60; degrees -= 10) {
			host.Run (Arc (degrees));
		}
		float turning = Play.Car.eulerAngles.z;
		host.Run ("release");
		host.Run ("frames 10");
		Assert.True (Play.Car.eulerAngles.z < turning - 10, left + " " + turning + " " + Play.Car.eulerAngles.z);
	}

	/// <summary>
	/// Gives a point on a circle of radius 200 around (540, 360), rounded to whole pixels. For
	/// example, 90 degrees gives "move 540 560".
	/// </summary>
	static string Arc (int degrees) =>
		$"move {540 + 200 * System.MathF.Cos (degrees * System.MathF.PI / 180):F0} {360 + 200 * System.MathF.Sin (degrees * System.MathF.PI / 180):F0}";

	[Fact]
	public void TapsTurnTheCar ()
	{
		Host host = Play.Ready (taps: true);
		// Holding the right side must turn the car clockwise, to between 270 and 350 degrees. Then
		// the left side turns it back counter-clockwise.
		host.Run ("touch 900 900");
		host.Run ("frames 10");
		host.Run ("release");
		Assert.InRange (Play.Car.eulerAngles.z, 270, 350);

		host.Run ("touch 100 900");
		host.Run ("frames 20");
		host.Run ("release");
		Assert.InRange (Play.Car.eulerAngles.z, 10, 90);
	}
}
