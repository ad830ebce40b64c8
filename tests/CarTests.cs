/*
 * Opens the car list from a game over with a chosen gem count and checks how each kind of car is
 * handled: bought with gems, refused for too few gems, chosen when already unlocked, unlocked by
 * leaving for an external page and coming back, and refused for gems when it needs videos. The
 * last check restarts with saved prefs and reads the chosen car, the lock icons and the video
 * counters back. Sounds are read from the list of clips the effect source has played.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CarTests
{
	// The car list, opened from the game over with that many gems.
	static Host CarList (int gems)
	{
		// The finish flag keeps the daily bonus popup away, and the gem count is saved before the
		// start so that the game reads it; one ended run then brings the game over, where the list
		// opens.
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.SetInt ("FinishDailyBonus", 1);
		PlayerPrefs.SetInt ("Gem", gems);
		Host host = Host.Start (SystemLanguage.English, 1);
		host.Run ("frames 60");
		host.Run ("click sceneManager LoadSceneFromMenu");
		Play.EndRun (host);
		host.Run ("click sceneManager ToggleCharacterSelectPopup");
		Assert.Equal ("CharacterSelect", SceneManager.gameState);
		return host;
	}

	/// <summary>
	/// The effect source appends every clip from Play and PlayOneShot, so the last entry is the
	/// most recent sound.
	/// </summary>
	static AudioClip LastSound => Managers.soundManager.effectSource.played.Last ();

	[Fact]
	public void ACarIsBoughtWithGems ()
	{
		Host host = CarList (150);
		Assert.Equal ("CLOSE", Managers.sceneManager.characterSelectBtnText.text);
		// Car 3 costs 100 of the 150 gems: it is unlocked, made current and shown, and the unlock
		// sound plays.
		host.Run ("click characterManager SelectCharacter03");
		Assert.Equal (50, CharacterManager.gem);
		Assert.Equal (1, PlayerPrefs.GetInt ("CharacterUnlocked3"));
		Assert.Equal (3, PlayerPrefs.GetInt ("CurrentCharacter"));
		Assert.Equal (Managers.soundManager.unlockSound, LastSound);
		Assert.Equal (Managers.characterManager.carImgSprites [3], Managers.characterManager.carImgSprite.sprite);
		// The list button reads CLOSE while the list is open and CARS again once it is closed.
		host.Run ("click sceneManager ToggleCharacterSelectPopup");
		Assert.Equal ("CARS", Managers.sceneManager.characterSelectBtnText.text);
		Assert.Equal ("GameOver", SceneManager.gameState);
	}

	[Fact]
	public void TooFewGemsBuyNoCar ()
	{
		Host host = CarList (99);
		// With 99 gems car 5 is not bought: the gems and the lock stay, the wrong-click sound
		// plays and the reward button plays its Notification animation.
		host.Run ("click characterManager SelectCharacter05");
		Assert.Equal (99, CharacterManager.gem);
		Assert.Equal (0, PlayerPrefs.GetInt ("CharacterUnlocked5"));
		Assert.Equal (Managers.soundManager.wrongClickSound, LastSound);
		Assert.Equal ("Notification", host.Run ("print sceneManager charSelectRewardBtnAnim"));
	}

	[Fact]
	public void AnUnlockedCarIsChosen ()
	{
		Host host = CarList (150);
		host.Run ("click characterManager SelectCharacter03");
		// Choosing a car that is already unlocked costs nothing and moves the selector onto that
		// car's lock icon.
		host.Run ("click characterManager SelectCharacter00");
		Assert.Equal (0, PlayerPrefs.GetInt ("CurrentCharacter"));
		Assert.Equal (50, CharacterManager.gem);
		Assert.Equal (Managers.soundManager.charSelectSound, LastSound);
		Assert.Equal (Managers.characterManager.lockIconRects [0].anchoredPosition, Managers.characterManager.selectorRect.anchoredPosition);
	}

	// Following the Facebook page and coming back to the app unlocks its car.
	[Fact]
	public void TheFacebookCarIsUnlockedOnComingBack ()
	{
		Host host = CarList (0);
		TextWriter console = System.Console.Out;
		var printed = new StringWriter ();
		System.Console.SetOut (printed);
		try {
			// Engine.Focus broadcasts OnApplicationFocus; leaving the app alone does not unlock
			// the car, only regaining focus after losing it unlocks car 18 and makes it current.
			host.Run ("click characterManager SelectCharacterFacebook");
			host.Run ("frames 60");
			host.Run ("focus false");
			host.Run ("frames 60");
		} finally {
			System.Console.SetOut (console);
		}
		Assert.Equal ("OpenURL fb://profile/000000000000000", printed.ToString ().Trim ());
		Assert.Equal (0, PlayerPrefs.GetInt ("CharacterUnlocked18"));
		host.Run ("focus true");
		Assert.Equal (1, PlayerPrefs.GetInt ("CharacterUnlocked18"));
		Assert.Equal (18, PlayerPrefs.GetInt ("CurrentCharacter"));
	}

	[Fact]
	public void AVideoCarCannotBeBought ()
	{
		Host host = CarList (1000);
		// Car 20 is paid for with videos, so even 1000 gems leave it locked and only its warning
		// plays; UnlockVideoChar is what unlocks it and makes it current.
		host.Run ("click characterManager SelectCharacter20");
		Assert.Equal (1000, CharacterManager.gem);
		Assert.Equal (0, PlayerPrefs.GetInt ("CharacterUnlocked20"));
		Assert.Equal ("Warning", Managers.characterManager.charVideoWarningAnims [0].lastTrigger);

		Managers.characterManager.UnlockVideoChar (20);
		Assert.Equal (1, PlayerPrefs.GetInt ("CharacterUnlocked20"));
		Assert.Equal (20, PlayerPrefs.GetInt ("CurrentCharacter"));
	}

	[Fact]
	public void TheChosenCarIsReadBackAtStart ()
	{
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.SetInt ("CharacterUnlocked3", 1);
		PlayerPrefs.SetInt ("CurrentCharacter", 3);
		// Only car 21's video count is saved. Car 20's is missing, so the start saves 4 for it,
		// and the counters read x4 and x2.
		PlayerPrefs.SetInt ("CharVideoCount21", 2);
		Host.Start (SystemLanguage.English, 1);
		CharacterManager cm = Managers.characterManager;
		Assert.Equal (cm.carImgSprites [3], cm.carImgSprite.sprite);
		Assert.Equal (cm.lockIconRects [3].anchoredPosition, cm.selectorRect.anchoredPosition);
		// An unlocked car's lock icon is scaled to zero, while a locked car's icon keeps full
		// size.
		Assert.Equal (Vector3.zero, cm.lockIconRects [3].localScale);
		Assert.Equal (Vector3.one, cm.lockIconRects [4].localScale);
		Assert.Equal ("x4", cm.charVideoCountTexts [0].text);
		Assert.Equal ("x2", cm.charVideoCountTexts [1].text);
		Assert.Equal (4, PlayerPrefs.GetInt ("CharVideoCount20"));
	}
}
