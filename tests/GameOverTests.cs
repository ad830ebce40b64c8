/*
 * Follows a run past its crash: the continue offer, the best score kept across runs, and a game
 * over that shows an interstitial. Crashed plays until the car is no longer alive, so the score it
 * leaves is the score at the crash.
 */
using UnityEngine;
using Xunit;

public class GameOverTests
{
	static Host Crashed ()
	{
		Host host = Play.Running ();
		Play.Until (host, () => !CharacterManager.isAlive);
		return host;
	}

	[Fact]
	public void ContinueResumesWithTheScoreOnce ()
	{
		Host host = Crashed ();
		int score = SceneManager.score;
		// The crash does not change the state at once: 30 frames later it is still Scene, and the
		// continue offer comes after that.
		host.Run ("frames 30");
		Assert.Equal ("Scene", SceneManager.gameState);
		Play.Until (host, () => SceneManager.gameState == "Continue");

		host.Run ("click sceneManager ContinueTheGame");
		Assert.Equal ("Scene", SceneManager.gameState);
		Assert.Equal ("CONTINUE", Managers.sceneManager.startTextMesh.text);
		Assert.Equal (CharacterManager.startPos, Play.Car.position);
		// The continued run keeps the old score and adds to it once the car is ready again.
		Play.Until (host, () => CharacterManager.isReady);
		host.Run ("frames 30");
		Assert.True (SceneManager.score > score);

		// A second crash leads straight to the game over, so a run is offered continue only once.
		Play.Until (host, () => !CharacterManager.isAlive);
		Play.Until (host, () => SceneManager.clickable);
		Assert.Equal ("GameOver", SceneManager.gameState);
		Assert.Equal ("NEW RECORD", Managers.sceneManager.newBestText.text);
	}

	[Fact]
	public void TheGameOverKeepsTheBestAndSaysSo ()
	{
		Host host = Crashed ();
		int score = SceneManager.score;
		Play.CrashToGameOver (host);
		Assert.Equal ("NEW RECORD", Managers.sceneManager.newBestText.text);
		Assert.Equal (score, PlayerPrefs.GetInt ("HiScore"));
		Assert.Equal (score.ToString (), Managers.sceneManager.gameOverScoreText.text);
		Assert.Equal ("active", host.Run ("print sceneManager charSelectVideoBtn"));

		host.Run ("click sceneManager LoadSceneFromGameOver");
		Assert.Equal ("Scene", SceneManager.gameState);
		// A second run that does not beat the record shows BEST with the saved score and leaves
		// HiScore unchanged.
		Play.EndRun (host);
		Assert.Equal ("BEST " + score, Managers.sceneManager.newBestText.text);
		Assert.Equal (score, PlayerPrefs.GetInt ("HiScore"));
		Assert.Equal ("active", host.Run ("print sceneManager gameOverVideoBtn"));

		host.Run ("click sceneManager LoadMenuFromGameOver");
		Assert.Equal ("Menu", SceneManager.gameState);
	}

	// The third run since the last ad shows an interstitial; the screen still takes clicks after it.
	[Fact]
	public void TheGameOverAfterTheThirdRunStillTakesAClick ()
	{
		Host host = Play.AtMenu ();
		Play.EndRuns (host, 3);
		// The third run shows an interstitial, which resets the count of runs since the last ad,
		// uses up the fetched ad and sets clickable again, so the next click still loads a run.
		Assert.Equal (0, SceneManager.sessionSinceLastAds);
		Assert.False (Managers.adsManager.HasInterstitialAds ());
		host.Run ("click sceneManager LoadSceneFromGameOver");
		Assert.Equal ("Scene", SceneManager.gameState);
	}
}
