/*
 * Checks the rewards given outside a run: the daily bonus across restarts and calendar days, the
 * end of the bonus table, the free gift at a game over, the rate button's link, and the size of a
 * screen capture. A Host.Start keeps PlayerPrefs, so each restart acts as the player opening the
 * game again.
 */
using System;
using UnityEngine;
using Xunit;

public class BonusTests
{
	[Fact]
	public void TheDailyBonusComesOnceADay ()
	{
		Host host = Play.Fresh ();
		// A fresh profile has day 0 and no saved date, and 120 frames outlast the popup delay, so
		// the first bonus of 10 gems shows.
		host.Run ("frames 120");
		Assert.Equal ("DailyBonus", SceneManager.gameState);
		Assert.Equal (10, CharacterManager.gem);
		Assert.Equal ("+10", Managers.dailyBonusManager.bonusText.text);
		host.Run ("click sceneManager HideDailyBonusPopup");
		Assert.Equal ("Menu", SceneManager.gameState);

		// On the same calendar day DailyBonusDate equals today, so no popup comes and the gem
		// count stays at 10.
		host = Host.Start (SystemLanguage.English, 1);
		host.Run ("frames 120");
		Assert.Equal ("Menu", SceneManager.gameState);
		Assert.Equal (10, CharacterManager.gem);

		// Saving yesterday's day number makes the next start a new day: the second entry of the
		// table, 20, brings the total to 30.
		PlayerPrefs.SetInt ("DailyBonusDate", (DateTime.Today - DateTime.MinValue).Days - 1);
		host = Host.Start (SystemLanguage.English, 1);
		host.Run ("frames 120");
		Assert.Equal ("DailyBonus", SceneManager.gameState);
		Assert.Equal (30, CharacterManager.gem);
		Assert.Equal ("+20", Managers.dailyBonusManager.bonusText.text);
	}

	[Fact]
	public void AfterTheLastDayNoBonusComes ()
	{
		PlayerPrefs.DeleteAll ();
		// From day 6 the bonus is 100 gems and the finish flag gets set, so 6 lies inside the
		// table while 6 + 1 reaches its end; the table therefore has seven entries.
		PlayerPrefs.SetInt ("DailyBonusDay", 6);
		Host host = Host.Start (SystemLanguage.English, 1);
		host.Run ("frames 120");
		Assert.Equal ("DailyBonus", SceneManager.gameState);
		Assert.Equal (100, CharacterManager.gem);
		Assert.Equal (1, PlayerPrefs.GetInt ("FinishDailyBonus"));

		// Date 0 is never today, so here only the finish flag holds the bonus back.
		PlayerPrefs.SetInt ("DailyBonusDate", 0);
		host = Host.Start (SystemLanguage.English, 1);
		host.Run ("frames 120");
		Assert.Equal ("Menu", SceneManager.gameState);
		Assert.Equal (100, CharacterManager.gem);

		// The game closes on the last day before the popup comes.
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.SetInt ("DailyBonusDay", 6);
		// Thirty frames end before the popup coroutine resumes, so DailyBonusDay is already 7
		// while FinishDailyBonus stays 0; on the next start the check day < 7 alone refuses the
		// bonus.
		Host.Start (SystemLanguage.English, 1).Run ("frames 30");
		PlayerPrefs.SetInt ("DailyBonusDate", 0);
		host = Host.Start (SystemLanguage.English, 1);
		host.Run ("frames 120");
		Assert.Equal ("Menu", SceneManager.gameState);
		Assert.Equal (100, CharacterManager.gem);
	}

	// The gift button shows on the game over of every fifteenth run from the third.
	[Fact]
	public void TheFreeGiftPaysOnce ()
	{
		// Two ended runs leave the gift button hidden and the third game over shows it.
		// GiveFreeGift pays 100 gems, hides the button and opens the reward popup; the saved gem
		// total matches once the popup is closed.
		Host host = Play.AtMenu ();
		Play.EndRuns (host, 2);
		Assert.False (Managers.sceneManager.btnGiftAnim.gameObject.activeSelf);
		Play.EndRuns (host, 1);
		Assert.True (Managers.sceneManager.btnGiftAnim.gameObject.activeSelf);
		int gems = CharacterManager.gem;
		host.Run ("click sceneManager GiveFreeGift");
		Assert.Equal (gems + 100, CharacterManager.gem);
		Assert.Equal (80, PlayerPrefs.GetInt ("FreeGift"));
		Assert.False (Managers.sceneManager.btnGiftAnim.gameObject.activeSelf);
		Assert.Equal ("Reward", SceneManager.gameState);
		host.Run ("click sceneManager HideRewardPopup");
		Assert.Equal ("GameOver", SceneManager.gameState);
		Assert.Equal (gems + 100, PlayerPrefs.GetInt ("Gem"));
	}

	[Fact]
	public void RateUsOpensTheStorePage ()
	{
		Host host = Play.AtMenu ();
		// OpenURL only writes one console line, so the console is captured to read it, and the
		// finally block puts it back even if the click throws.
		var printed = new System.IO.StringWriter ();
		System.IO.TextWriter console = Console.Out;
		Console.SetOut (printed);
		try {
			host.Run ("click sceneManager RateUs");
		} finally {
			Console.SetOut (console);
		}
		Assert.Equal ("OpenURL " + SceneManager.appStoreLink, printed.ToString ().Trim ());
		Assert.Equal (1, PlayerPrefs.GetInt ("ClickRate"));
	}

	[Fact]
	public void AScreenCaptureIsSizedByItsRect ()
	{
		Texture2D screen = ScreenCapture.Capture ();
		Assert.Equal ((Screen.width, Screen.height), (screen.width, screen.height));
		// The capture reuses one texture and resizes it to the rect plus its offset: 10 + 100 by
		// 20 + 50 gives 110 by 70, with the 100.4 width counted as 100.
		Texture2D part = ScreenCapture.Capture (new Rect (0, 0, 100.4f, 50), 10, 20);
		Assert.Same (screen, part);
		Assert.Equal ((110, 70), (part.width, part.height));
	}
}
