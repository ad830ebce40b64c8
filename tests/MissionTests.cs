/*
 * Checks the missions: claiming a finished one, skipping one for a cost that grows, texts in the
 * player's language, how each kind of mission counts, and progress read back after a restart.
 * GameOver calls the four checks directly with a chosen score and gem count, so a game over is
 * driven without playing a run. In the order the checks bear out, the missions begin with score 20
 * in one run, 2 gems in one run, 150 score in total, and two runs with 2 gems or more; mission 7
 * asks for three runs in a row that score 30.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MissionTests
{
	static Host AtGameOver (SystemLanguage language = SystemLanguage.English)
	{
		Host host = Play.AtMenu (language: language);
		host.Run ("click sceneManager LoadSceneFromMenu");
		Play.CrashToGameOver (host);
		return host;
	}

	// What LoadGameOver checks at each game over.
	static void GameOver (int score, int gems)
	{
		// The checks read these statics, so they are set before the calls.
		SceneManager.score = score;
		CharacterManager.lastGemCollected = gems;
		Managers.missionManager.CheckRepeatConsecutivelyMissions ();
		Managers.missionManager.CheckTotalMissions ();
		Managers.missionManager.CheckRepeatMissions ();
		Managers.missionManager.CheckOneShotMissions ();
	}

	[Fact]
	public void AFinishedMissionIsClaimedForItsGems ()
	{
		Host host = AtGameOver ();
		// By this game over the first mission is done: currentMission has moved on while the
		// reward stays unclaimed, so the notification blinks and the status shows the next
		// mission.
		Assert.Equal (1, MissionManager.currentMission);
		Assert.Equal ("Blink", host.Run ("print sceneManager missionNotificationAnim"));
		Assert.Equal ("Collect 2 gems in one run\n0/1", Managers.missionManager.missionStatusText.text);

		host.Run ("click sceneManager ShowMissionPopup");
		Assert.Equal ("Mission", SceneManager.gameState);
		MissionBarGUI bar = MissionManager.missionBarGUIs [0];
		Assert.Equal ("DONE", bar.progressText.text);
		Assert.Equal ("N/A", MissionManager.missionBarGUIs [2].missionText.text);
		int gems = CharacterManager.gem;
		// Claim acts on the pressed button, which the event system's selection holds; select 0
		// picks the first bar.
		host.Run ("select 0");
		host.Run ("click missionManager Claim");
		// Claiming pays 20 gems, saves the claimed flag, swaps the claim button for the check icon
		// and clears the notification.
		Assert.Equal (gems + 20, CharacterManager.gem);
		Assert.Equal (1, PlayerPrefs.GetInt ("MissionClaimed0"));
		Assert.True (bar.checkedIconRectTransform.gameObject.activeSelf);
		Assert.False (bar.claimBtnRectTransform.gameObject.activeSelf);
		Assert.False (Managers.missionManager.HasMissionNotification ());
		host.Run ("click sceneManager HideMissionPopup");
		Assert.Equal ("GameOver", SceneManager.gameState);
	}

	[Fact]
	public void AMissionIsSkippedForGems ()
	{
		Host host = AtGameOver ();
		// PepperoniPizza leaves the gem count at 99999, the figure the checks below count from;
		// the first skip costs 50, and the button then shows the next cost, 75.
		host.Run ("click missionManager PepperoniPizza");
		host.Run ("click sceneManager ShowMissionPopup");
		host.Run ("click missionManager SkipMission");
		Assert.Equal (99999 - 50, CharacterManager.gem);
		Assert.Equal (2, MissionManager.currentMission);
		Assert.Equal (1, PlayerPrefs.GetInt ("MissionSkipped1"));
		Assert.True (MissionManager.missionBarGUIs [1].skippedTextRectTransform.gameObject.activeSelf);
		Assert.Equal ("-75", Managers.missionManager.skipBtnText.text);
	}

	[Fact]
	public void TextsComeInThePlayersLanguage ()
	{
		Host host = AtGameOver (SystemLanguage.French);
		Assert.Equal ("NOUVEAU RECORD", Managers.sceneManager.newBestText.text);
		Assert.Equal ("FAIT", MissionManager.missionBarGUIs [0].progressText.text);
		Assert.StartsWith ("Ramasse 2 gemmes en une partie", Managers.missionManager.missionStatusText.text);
		host.Run ("click sceneManager ToggleCharacterSelectPopup");
		Assert.Equal ("FERMER", Managers.sceneManager.characterSelectBtnText.text);
		host.Run ("click sceneManager ToggleCharacterSelectPopup");
		Assert.Equal ("VOITURES", Managers.sceneManager.characterSelectBtnText.text);
		host.Run ("click sceneManager LoadSceneFromGameOver");
		Assert.Equal ("DÉPART", Managers.sceneManager.startTextMesh.text);

		// This manager reads its file on the first lookup, so the file can be set after
		// AddComponent. The regex splits the row only at commas outside quotes, and Unquote strips
		// the outer quotes and turns each doubled quote into one, so the French cell reads Marque
		// 20, puis "30".
		var texts = new GameObject ("texts").AddComponent<LocalizationManager> ();
		texts.localizationFile = new TextAsset ("Key,English,French\n\"Score 20, then 30\",\"Score 20, then 30\",\"Marque 20, puis \"\"30\"\"\"\n");
		Assert.Equal ("Marque 20, puis \"30\"", texts.GetLocalizedString ("Score 20, then 30"));

		// Japanese is not a column of the file, so IndexOf gives -1 and the English column is read
		// instead.
		Play.Fresh (SystemLanguage.Japanese);
		Assert.Equal ("BEST", Managers.localizationManager.GetLocalizedString ("BEST"));
		Assert.Equal ("Score 20 in one run", MissionManager.missionBarGUIs [0].missionText.text);
	}

	// One-shot: score or gems in one run; repeat: runs that reach it; total: added up.
	[Fact]
	public void EachKindOfMissionCountsItsWay ()
	{
		Play.Fresh ();
		// A score of 19 falls short of the first mission's 20 even with 5 gems; 20 completes it,
		// while 1 gem does not complete the next mission, which needs 2.
		GameOver (19, 5);
		Assert.Equal (0, MissionManager.currentMission);
		GameOver (20, 1);
		Assert.Equal (1, MissionManager.currentMission);
		GameOver (0, 2);
		Assert.Equal (2, MissionManager.currentMission);
		// The total mission adds up scores: 100 + 40 = 140, and 10 more reaches 150.
		GameOver (100, 0);
		GameOver (40, 0);
		Assert.Equal (140, MissionManager.progress);
		GameOver (10, 0);
		Assert.Equal (3, MissionManager.currentMission);
		// This mission counts runs: 1 gem does not count, 2 gems make 1 of 2, and the 3-gem run
		// completes it.
		GameOver (0, 1);
		GameOver (0, 2);
		Assert.Equal (1, MissionManager.progress);
		Assert.Equal ("1/2", MissionManager.missionBarGUIs [3].progressText.text);
		GameOver (0, 3);
		Assert.Equal (4, MissionManager.currentMission);
		// Completing a mission does not claim it; the gems wait for Claim, which is why the
		// notification is on.
		Assert.Equal (new[] { 0, 0, 0, 0 }, MissionManager.missionClaimed.Take (4));
		Assert.True (Managers.missionManager.HasMissionNotification ());
	}

	[Fact]
	public void ARunThatMissesSetsAnInARowMissionBack ()
	{
		Play.Fresh ();
		// Mission 7 counts runs in a row: 30 and 35 make 2, and 29, one short of 30, sets the
		// count back to 0 of 3.
		MissionManager.currentMission = 7;
		GameOver (30, 0);
		GameOver (35, 0);
		Assert.Equal (2, MissionManager.progress);
		GameOver (29, 0);
		Assert.Equal (0, MissionManager.progress);
		Assert.Equal ("0/3", MissionManager.missionBarGUIs [7].progressText.text);
	}

	[Fact]
	public void EachSkipCostsMoreAndProgressIsReadBack ()
	{
		Host host = Play.Fresh ();
		host.Run ("click missionManager PepperoniPizza");
		// The skips cost 50, then 75, and the next cost is saved as 100, each 25 more; the one-gem
		// game over leaves mission 2 at 0 of 150.
		host.Run ("click missionManager SkipMission");
		host.Run ("click missionManager SkipMission");
		Assert.Equal (99999 - 50 - 75, CharacterManager.gem);
		Assert.Equal (100, PlayerPrefs.GetInt ("SkipCost"));
		GameOver (0, 1);

		// After the restart the current mission, the skip cost and mission 0's skipped flag all
		// come back from PlayerPrefs.
		Host.Start (SystemLanguage.English, 1);
		Assert.Equal (2, MissionManager.currentMission);
		Assert.Equal (100, MissionManager.skipCost);
		Assert.Equal ("0/150", MissionManager.missionBarGUIs [2].progressText.text);
		Assert.True (MissionManager.missionBarGUIs [0].skippedTextRectTransform.gameObject.activeSelf);
	}

	[Fact]
	public void TooFewGemsCannotSkip ()
	{
		Host host = Play.Fresh ();
		// A fresh profile has no gems, so the skip is refused: mission and gems stay, the gem text
		// blinks and the wrong-click sound plays.
		host.Run ("click missionManager SkipMission");
		Assert.Equal (0, MissionManager.currentMission);
		Assert.Equal (0, CharacterManager.gem);
		Assert.Equal ("Blink", host.Run ("print missionManager coinTextBlinkAnim"));
		Assert.Equal (Managers.soundManager.wrongClickSound, Managers.soundManager.effectSource.played.Last ());
	}
}
