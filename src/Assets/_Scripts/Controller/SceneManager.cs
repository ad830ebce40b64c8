/*
 * Runs the game's screen flow as a string state machine held in the static gameState, which moves
 * through Splash, Menu, Scene, Continue, GameOver and the popup states Reward, Mission, DailyBonus
 * and CharacterSelect. Public methods are entry points for buttons and other managers, and nearly
 * each one checks gameState first, so a call in the wrong state does nothing. Update drives the
 * splash wait, the continue countdown and time-based scoring. Game over records per-mode best
 * scores, decides on interstitial ads, video-reward buttons and the free gift, and popups swap
 * gameState with animator triggers and delayed deactivation coroutines. Much of the state is
 * static so other managers can read it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class SceneManager : MonoBehaviour {
	/// <summary>
	/// Holds one of the state names compared throughout this class; other states are reached only
	/// through the methods that set them.
	/// </summary>
	public static string gameState;

	/// <summary>
	/// Saved by ShowRewardPopup so HideRewardPopup can return to whatever state the reward popup
	/// was opened from.
	/// </summary>
	public static string lastGameState;

	public Animator splashCanvasAnim;

	public Animator menuCanvasAnim;

	public Animator sceneCanvasAnim;

	public Animator gameOverCanvasAnim;

	public Animator continuePopupAnim;

	public Animator rewardPopupAnim;

	public Animator rewardAddAnim;

	public Animator missionPopupAnim;

	public Animator missionNotificationAnim;

	public Animator characterSelectAnim;

	public Animator charSelectRewardBtnAnim;

	public Animator dailyBonusAnim;

	public Animator instructionAnim;

	public Animator startTriggerAnim;

	public Animator settingBtnAnim;

	public Animator settingBtnMenuAnim;

	public Animator logoAnim;

	public Animator menuBtnAnim;

	public Animator menuRoadAnim;

	public Animator btnGiftAnim;

	public static string appStoreLink = "market://details?id=com.telbetor.fingerdriver";

	public Image countDownImg;

	public float countDownTime;

	public Image splashImg;

	public static int score;

	public static int hiScore;

	public static int hiScore2;

	public static int session;

	public static int sessionSinceLastAds;

	/// <summary>
	/// Grows every frame in Update and is reset to 0 only when a video reward is paid out in
	/// HideRewardPopup.
	/// </summary>
	public static float timeSinceLastAds;

	/// <summary>
	/// Set true by OnApplicationFocus on any focus change; OpenFacebookWeb reads it to tell whether
	/// the app link already took the player out of the game.
	/// </summary>
	public static bool leftApp;

	public static bool wentToFBPage;

	public static bool wentToInstagramPage;

	public static float timeSinceLastScore;

	public static bool showingSocialBtns;

	/// <summary>
	/// True while a run has used its continue; Init sets it from whether a score is carried over,
	/// and LoadGameOver uses it to pick a longer delay.
	/// </summary>
	public static bool alreadyContinued;

	/// <summary>
	/// Compared with GameModeManager.gameMode to choose between hiScore and hiScore2.
	/// </summary>
	private const int NORMAL = 0;

	private const int ARENA = 1;

	public Text sceneScoreText;

	public Text gameOverScoreText;

	public Text newBestText;

	public Text gemText;

	public Text characterSelectBtnText;

	public TextMesh startTextMesh;

	public Text videoBtnText;

	public Text videoBtnCharSelectText;

	public int gemEarnPerVideo;

	public Text tapticStatusText;

	public Text tapticBtnText;

	public Text tapticStatusMenuText;

	public Text tapticBtnMenuText;

	public RectTransform gameOverVideoBtnRect;

	public GameObject charSelectVideoBtn;

	public GameObject gameOverVideoBtn;

	public Color tapticEnableColor;

	public Color tapticDisableColor;

	public CanvasGroup gameOverCanvasGroup;

	/// <summary>
	/// Gates button handlers; false during a run's start and while an interstitial is shown at game
	/// over, true once a game-over or continue screen can take input.
	/// </summary>
	public static bool clickable;

	/// <summary>
	/// Gem amount of the free gift, persisted as "FreeGift" and lowered by 20 each time it is taken
	/// until it is no longer above minGift.
	/// </summary>
	public static int gift;

	public static bool giftTaken;

	public RectTransform giftBtnRect;

	public int maxGift;

	public int minGift;

	public Text btnGiftText;

	public Text rewardPopupGemText;

	public static bool iOSLaterThan103;

	public static int gameOpen;

	public float maxTimeForSplash;

	public static float screenRatio;

	public Text retryBtnText;

	public static int adsRemoved;

	public static bool rateShown;

	public static bool canShowRate;

	public GameObject[] menuObjs;

	public GameObject[] gameOverObjs;

	public GameObject[] sceneObjs;

	[Header("Score ---------------------------")]
	public float timeFor1Point;

	/// <summary>
	/// Splash timer only; counts time since start while waiting for the cross-promo request.
	/// </summary>
	private float timer;

	/// <summary>
	/// Counts down from countDownTime plus a 0.386 s lead-in while the continue popup is shown.
	/// </summary>
	private float countDownTimer;

	private int pointAdded;

	private int iOSVersion;

	private int iOSSubVersion;

	private char[] splitChar = {'.'};

	private string[] iOSVersionStrings;

	private bool rewardFromGift;

	void Awake () {
		clickable = true;

		Application.targetFrameRate = 60;

		// set ads removed
		adsRemoved = PlayerPrefs.GetInt ("RemoveAds");

		// change gameState
		gameState = "Splash";

		leftApp = false;

		wentToFBPage = false;

		wentToInstagramPage = false;

		// get HiScore from PlayerPrefs
		hiScore = PlayerPrefs.GetInt ("HiScore");
		hiScore2 = PlayerPrefs.GetInt("HiScore2");

		// set session is 0 at first time enter the game
		session = 0;

		// Height over width, so portrait 16:9 gives about 1.78 and taller phones give larger
		// values.
		screenRatio = (float)Screen.height / Screen.width;

		// Screens wider than 16:9 scale the splash up to cover; for a 4:3 portrait screen (ratio
		// 1.333) the scale is 1.778 / 1.333 = 1.333.
		if (screenRatio < 1.7777f) {
			splashImg.transform.localScale = Vector3.one * (16f/9f) / screenRatio;
		}

		// Very tall screens move the game-over video button and gift button further apart
		// horizontally.
		if (screenRatio > 1.98f) {
			gameOverVideoBtnRect.anchoredPosition = new Vector2 (-286f, gameOverVideoBtnRect.anchoredPosition.y);
			giftBtnRect.anchoredPosition = new Vector2 (298f, giftBtnRect.anchoredPosition.y);
		}

		gemText.text = PlayerPrefs.GetInt ("Gem").ToString();


		gift = PlayerPrefs.GetInt("FreeGift");
		// A stored 0 means no gift has been set yet, so the gift starts at maxGift.
		if (gift == 0) {
			gift = maxGift;
		}


		PlayerPrefs.SetInt ("FreeGift", gift);


		btnGiftText.text = "+" + gift.ToString();

		showingSocialBtns = true;

		videoBtnText.text = "+" + gemEarnPerVideo.ToString();
		videoBtnCharSelectText.text = videoBtnText.text;

		// Russian and Ukrainian text gets smaller fixed font sizes on three labels.
		if (Application.systemLanguage == SystemLanguage.Russian || Application.systemLanguage == SystemLanguage.Ukrainian) {
			retryBtnText.fontSize = 98;
			gameOverScoreText.fontSize = 148;
			newBestText.fontSize = 54;
		}

		// Counts app launches across runs; incremented and saved once per Awake.
		gameOpen = PlayerPrefs.GetInt ("GameOpen");
		gameOpen++;
		PlayerPrefs.SetInt ("GameOpen", gameOpen);

		rateShown = false;
	}

	void Update() {

		timeSinceLastAds += Time.deltaTime;

		if (gameState == "Splash") {
			// With ads not removed the splash waits for the cross-promo request; with ads removed
			// it goes to the menu on the first frame.
			if (adsRemoved == 0) {
				timer += Time.deltaTime;
				// Starts the promo request once, after 0.068 s, by moving the status from None to
				// Loading so later frames skip it.
				if (timer > 0.068f) {
					if (AdsManager.crossPromoStatus == "None") {
						AdsManager.crossPromoStatus = "Loading";
						Managers.adsManager.RequestTelbetorPromo ();
					}
				}
				// Leaves the splash when maxTimeForSplash passes or the promo request finishes
				// either way; LoadMenu's own state check keeps this from running twice.
				if (timer >= maxTimeForSplash || AdsManager.crossPromoStatus == "Success" || AdsManager.crossPromoStatus == "Fail") {
					LoadMenu ();
				}
			} else {
				LoadMenu ();
			}
		}

		if (gameState == "Continue") {
			countDownTimer -= Time.deltaTime;
			// Clamps at 0 so the exact-zero test below fires once time runs out.
			if (countDownTimer < 0) {
				countDownTimer = 0;
			}
			// Starts above 1 because of the lead-in, so the ring stays full for the first 0.386 s
			// before draining.
			countDownImg.fillAmount = countDownTimer / countDownTime;
			if (countDownTimer == 0) {
				HideContinuePopupAndGameOver ();
			}
		}

		// Score accrues only while the car is alive and ready in a run.
		if (gameState == "Scene" && CharacterManager.isAlive && CharacterManager.isReady) {
			timeSinceLastScore += Time.deltaTime;
			if (timeSinceLastScore > timeFor1Point) {
				// Rounds elapsed time to whole points and subtracts exactly that many intervals,
				// keeping the remainder; with timeFor1Point 0.1 and 0.26 s elapsed, 3 points are
				// added and -0.04 s carries into the next frame.
				pointAdded = Mathf.RoundToInt (timeSinceLastScore / timeFor1Point);
				AddScore (pointAdded);
				timeSinceLastScore -= pointAdded * timeFor1Point;
			}
		}
	}

	/// <summary>
	/// Pays the gift's gems at once and then opens the reward popup, flagged with rewardFromGift so
	/// HideRewardPopup does not pay a video reward on top.
	/// </summary>
	public void GiveFreeGift() {
		CharacterManager.gem += gift;
		PlayerPrefs.SetInt ("Gem", CharacterManager.gem);

		rewardPopupGemText.text = "+" + gift.ToString();

		gemText.text = CharacterManager.gem.ToString();

		Managers.missionManager.gemText.text = CharacterManager.gem.ToString();

		Managers.characterManager.gemText.text = CharacterManager.gem.ToString();

		giftTaken = true;

		// Lowers the next gift by 20 only while above minGift, so it can end up at or just below
		// minGift but then stops falling.
		if (gift > minGift) {
			gift -= 20;
		}

		PlayerPrefs.SetInt ("FreeGift", gift);

		btnGiftText.text = "+" + gift.ToString();

		btnGiftAnim.gameObject.SetActive(false);

		Managers.soundManager.PlayClickSound();

		rewardFromGift = true;

		ShowRewardPopup ();

	}

	/// <summary>
	/// Sets up a run: a score of 0 starts a new session, any other score is a continue that keeps
	/// the score and skips the session count.
	/// </summary>
	public void Init(int _score) {
		if (_score == 0) {

			alreadyContinued = false;

			// Session counts runs since launch and drives ad fetching, the video button and the
			// gift schedule.
			session += 1;

			sessionSinceLastAds += 1;

			// save number of session
			PlayerPrefs.SetInt ("Session", session);

			// change start text
			startTextMesh.text = Managers.localizationManager.GetLocalizedString("START");

		} else {
			alreadyContinued = true;

			// change start text
			startTextMesh.text = Managers.localizationManager.GetLocalizedString("CONTINUE");
		}

		// reset score
		score = _score;

		sceneScoreText.text = score.ToString();

		leftApp = false;

		// show instruction
		instructionAnim.SetTrigger("Appear");

		Managers.sceneManager.startTriggerAnim.SetTrigger("Appear");

		timeSinceLastScore = 0;

		// Blocks game-over buttons until the run ends.
		clickable = false;

		giftTaken = false;

		if (!showingSocialBtns) {
			ToggleSocialSettingBtns ();
		}

		// On odd sessions fetches an interstitial if none is loaded and ads are not removed; the
		// first session always fetches, and also fetches a rewarded video.
		if (session % 2 == 1) {
			if (session == 1 || (PlayerPrefs.GetInt("RemoveAds") == 0 && !Managers.adsManager.HasInterstitialAds())) {
				Managers.adsManager.FetchInterstitialAd ();
			}

			if (session == 1) {
				Managers.adsManager.FetchIncentivizedAd ();
			}
		}

		// Resets each gameplay manager after the score and state are set.
		Managers.arena.Init();
		Managers.characterManager.Init();
		Managers.cameraManager.Init();
		Managers.roadManager.Init ();
		Managers.themeManager.Init ();
		Managers.secretChamber.Init ();
		Managers.enemyManager.Init ();

	}

	/// <summary>
	/// Keeps both the in-run label and the game-over label in step with the score.
	/// </summary>
	public void AddScore(int amount) {
		score += amount;
		sceneScoreText.text = score.ToString();
		gameOverScoreText.text = score.ToString();
	}

	/// <summary>
	/// Called from the splash only; the state check makes later calls no-ops.
	/// </summary>
	public void LoadMenu() {
		if (gameState == "Splash") {

			//change gameState
			gameState = "Menu";

			//hide splash canvas
			HidePanel (splashCanvasAnim);

			//show menu canvas
			ShowScene (menuCanvasAnim, menuObjs);

			// The splash canvas is deactivated after its hide animation, while the logo sequence
			// starts slightly earlier.
			StartCoroutine (HideObjDelay (splashCanvasAnim.gameObject, 0.486f));
			StartCoroutine (ShowLogoDelay (0.386f));


			Managers.dailyBonusManager.GetDailyBonusInfo ();
		}
	}

	/// <summary>
	/// Returns from game over by showing the menu panel only; menuObjs are not reactivated here.
	/// </summary>
	public void LoadMenuFromGameOver () {
		if (gameState == "GameOver") {

			Managers.soundManager.PlayClickSound ();

			//change gameState
			gameState = "Menu";

			//hide game over canvas
			HidePanel (gameOverCanvasAnim);
			ShowPanel (menuCanvasAnim);

			StartCoroutine (HideObjDelay (gameOverCanvasAnim.gameObject, 0.486f));
			StartCoroutine (ShowLogoDelay (0.386f));
		}
	}

	/// <summary>
	/// Staggers the menu entrance: road at once, logo after delay, buttons after a further delay
	/// plus 0.168 s.
	/// </summary>
	IEnumerator ShowLogoDelay(float delay) {
		menuRoadAnim.SetTrigger ("Appear");

		yield return new WaitForSeconds (delay);

		logoAnim.SetTrigger ("Appear");

		yield return new WaitForSeconds (delay + 0.168f);

		menuBtnAnim.SetTrigger ("Appear");

	}

	/// <summary>
	/// Destroys the menu objects; LoadGameOver calls this only after the first session.
	/// </summary>
	void CleanMenu() {
		for (var i = 0; i < menuObjs.Length; i++) {
			Destroy (menuObjs [i]);
		}
	}

	/// <summary>
	/// Starts the first run from the menu; the Init(0) call makes it a fresh session.
	/// </summary>
	public void LoadSceneFromMenu() {
		if (gameState == "Menu") {

			clickable = false;

			showingSocialBtns = true;

			Managers.soundManager.PlayStartSound ();

			//change gameState
			gameState = "Scene";

			//hide menu canvas
			HidePanel (menuCanvasAnim);

			//show scene canvas
			ShowScene (sceneCanvasAnim, sceneObjs);

			//setup start scene
			Init (0);

			// Shrinks the menu canvas 1.28 s later, after its hide animation has had time to play.
			StartCoroutine (ShrinkMenuDelay ());

			logoAnim.SetTrigger ("Disappear");
			menuBtnAnim.SetTrigger ("Disappear");

			settingBtnMenuAnim.SetTrigger ("Socials");
			showingSocialBtns = true;

			if (PlayerPrefs.GetInt ("RemoveAds") == 0) {
				Managers.adsManager.ShowBanner ();
			}
		}
	}

	IEnumerator ShrinkMenuDelay() {
		yield return new WaitForSeconds (1.28f);
		menuCanvasAnim.SetTrigger ("Shrink");
	}

	/// <summary>
	/// Retry from game over; needs clickable so it cannot fire while an interstitial is up or twice
	/// in a row.
	/// </summary>
	public void LoadSceneFromGameOver () {
		if (clickable && gameState == "GameOver") {
			clickable = false;

			// Hides an untaken gift button on the sessions where LoadGameOverDelay showed it.
			if (!giftTaken && session % 15 == 3) {
				btnGiftAnim.gameObject.SetActive (false);
			}

			Managers.soundManager.PlayStartSound ();

			//change gameState
			gameState = "Scene";

			//hide game over canvas
			HideScene (gameOverCanvasAnim, gameOverObjs, 0.268f);

			//show scene canvas
			ShowScene (sceneCanvasAnim, sceneObjs);

			//setup start scene
			Init (0);

			if (PlayerPrefs.GetInt ("RemoveAds") == 0) {
				Managers.adsManager.ShowBanner ();
			}
			else {
				Managers.adsManager.HideBanner ();
			}
		}
	}

	/// <summary>
	/// Ends a run from Scene; the state is set to GameOver at once so repeated calls are ignored,
	/// while the screen itself appears after a delay.
	/// </summary>
	public void LoadGameOver() {
		if (gameState == "Scene") {
			//change gameState
			gameState = "GameOver";

			// After a continue the game-over screen waits longer, 0.86 s instead of 0.268 s.
			if (!alreadyContinued) {
				//show game over canvas
				StartCoroutine (LoadGameOverDelay (0.268f));
			}
			else {
				StartCoroutine (LoadGameOverDelay (0.86f));
			}
				

			if (session == 1) {
				CleanMenu ();
			}

			// Mission checks run immediately, before the delayed game-over screen reads
			// HasMissionNotification.
			Managers.missionManager.CheckRepeatConsecutivelyMissions ();
			Managers.missionManager.CheckTotalMissions ();
			Managers.missionManager.CheckRepeatMissions ();
			Managers.missionManager.CheckOneShotMissions ();

			if (PlayerPrefs.GetInt ("RemoveAds") == 0) {
				Managers.adsManager.ShowBanner ();
			}
			else {
				Managers.adsManager.HideBanner ();
			}
		}
	}

	/// <summary>
	/// Same state change as LoadGameOver with a shorter delay, but without mission checks, menu
	/// cleanup or banner changes.
	/// </summary>
	public void LoadGameOverFast() {
		if (gameState == "Scene") {
			//change gameState
			gameState = "GameOver";

			StartCoroutine (LoadGameOverDelay (0.168f));
		}
	}

	/// <summary>
	/// Builds the game-over screen after the delay: records the best score for the current mode,
	/// swaps canvases, then decides ads, rate prompt, mission badge, video buttons and gift.
	/// </summary>
	IEnumerator LoadGameOverDelay(float delay) {

		yield return new WaitForSeconds (delay);

		//record score
		if (GameModeManager.gameMode == NORMAL) {
			// A new best is saved to PlayerPrefs before UpdateHiScore rereads it.
			if (score > hiScore) {
				hiScore = score;
				PlayerPrefs.SetInt ("HiScore", hiScore);

				UpdateHiScore (true);
			} else {
				UpdateHiScore (false);
			}
		}
		else {
			if (score > hiScore2) {
				hiScore2 = score;
				PlayerPrefs.SetInt ("HiScore2", hiScore2);

				UpdateHiScore (true);
			}
			else {
				UpdateHiScore (false);
			}
		}

		HideScene (sceneCanvasAnim, sceneObjs, 0.268f);

		ShowScene (gameOverCanvasAnim, gameOverObjs);

		settingBtnAnim.SetTrigger ("Socials");
		showingSocialBtns = true;

		// An interstitial is shown only after at least 3 sessions since the last video reward; in
		// that branch clickable is left as it was and the rate prompt is disallowed.
		if (PlayerPrefs.GetInt ("RemoveAds") == 0 && sessionSinceLastAds >= 3) {
			Managers.adsManager.ShowInterstitialAds ();

			canShowRate = false;
		} else {
			clickable = true;

			canShowRate = true;
		}

		Managers.gameModeManager.SetMode ();
		Managers.gameModeManager.SetControlMode ();

		if (Managers.missionManager.HasMissionNotification()) {
			missionNotificationAnim.SetTrigger ("Blink");
		}
		else {
			missionNotificationAnim.SetTrigger ("Mute");
		}

		if (Managers.adsManager.HasIncentivizedAds()) {
			charSelectVideoBtn.SetActive (true);

			// The game-over video button appears only on even sessions, for example sessions 2, 4
			// and 6, and only when a rewarded video is loaded.
			if (session % 2 == 0 && session > 0) {
				gameOverVideoBtn.SetActive (true);
			}
			else {
				gameOverVideoBtn.SetActive (false);
			}
		} else {
			charSelectVideoBtn.SetActive (false);
			gameOverVideoBtn.SetActive (false);
		}

		// Shows the gift button on sessions 3, 18, 33 and so on.
		if (session % 15 == 3) {
			btnGiftAnim.gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Flips the game-over corner buttons between social and settings sets; the video button is
	/// hidden with settings and restored under the same even-session rule with socials.
	/// </summary>
	public void ToggleSocialSettingBtns() {
		Managers.soundManager.PlayClickSound ();
		if (showingSocialBtns) {
			settingBtnAnim.SetTrigger ("Settings");
			showingSocialBtns = false;
			gameOverVideoBtn.SetActive (false);
		} else {
			settingBtnAnim.SetTrigger ("Socials");
			showingSocialBtns = true;

			if (Managers.adsManager.HasIncentivizedAds()) {
				if (session % 2 == 0 && session > 0) {
					gameOverVideoBtn.SetActive (true);
				}
				else {
					gameOverVideoBtn.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Menu version of the toggle, sharing the same showingSocialBtns flag.
	/// </summary>
	public void ToggleSocialSettingBtnsMenu() {
		Managers.soundManager.PlayClickSound ();
		if (showingSocialBtns) {
			settingBtnMenuAnim.SetTrigger ("Settings");
			showingSocialBtns = false;
		} else {
			settingBtnMenuAnim.SetTrigger ("Socials");
			showingSocialBtns = true;
		}
	}
		
	/// <summary>
	/// Rereads the mode's best from PlayerPrefs and shows either a new-record label or "BEST" with
	/// that value.
	/// </summary>
	void UpdateHiScore(bool newBest) {
		if (GameModeManager.gameMode == NORMAL)
			hiScore = PlayerPrefs.GetInt("HiScore");
		else {
			hiScore2 = PlayerPrefs.GetInt ("HiScore2");
		}
		gameOverScoreText.text = score.ToString ();

		if (newBest) {
			newBestText.text = Managers.localizationManager.GetLocalizedString ("NEW RECORD");
		} else if (GameModeManager.gameMode == NORMAL) {
			newBestText.text = Managers.localizationManager.GetLocalizedString ("BEST") + " " + hiScore.ToString ();
		} else {
			newBestText.text = Managers.localizationManager.GetLocalizedString ("BEST") + " " + hiScore2.ToString ();
		}
	}

	void ShowPanel (Animator panelAnim) {
		panelAnim.gameObject.SetActive (true);
		panelAnim.SetTrigger ("Show");
	}

	void HidePanel(Animator panelAnim) {
		panelAnim.SetTrigger ("Hide");
	}

	/// <summary>
	/// Objects are activated before the canvas animation is triggered.
	/// </summary>
	void ShowScene(Animator canvasAnim, GameObject[] objs) {
		for (var i = 0; i < objs.Length; i++) {
			objs [i].SetActive (true);
		}
		ShowPanel (canvasAnim);
	}

	/// <summary>
	/// The canvas starts hiding at once; its objects are deactivated after the delay so the
	/// animation can finish.
	/// </summary>
	void HideScene(Animator canvasAnim, GameObject[] objs, float delay) {
		HidePanel (canvasAnim);
		for (var i = 0; i < objs.Length; i++) {
			StartCoroutine (HideObjDelay (objs [i], delay));
		}
	}

	IEnumerator HideObjDelay(GameObject obj, float delay) {
		yield return new WaitForSeconds (delay);
		obj.SetActive (false);
	}

	// when player die
	public void ShowContinuePopup() {

		clickable = true;

		StartCoroutine (ShowContinuePopupDelay ());
	}

	IEnumerator ShowContinuePopupDelay() {

		yield return new WaitForSeconds (0.68f);

		// Skipped if the run already left Scene during the wait.
		if (gameState == "Scene") {
			
			//change gameState
			gameState = "Continue";

			//show continue popup
			continuePopupAnim.gameObject.SetActive (true);
			continuePopupAnim.SetTrigger ("Appear");

			// The extra 0.386 s is the lead-in during which the ring stays full.
			countDownTimer = countDownTime + 0.386f;

		}
	}

	/// <summary>
	/// Declines the continue, or runs out of time from Update; the click sound plays only for a
	/// manual tap, as the timer is 0 on timeout.
	/// </summary>
	public void HideContinuePopupAndGameOver() {
		if (gameState.Contains("Continue")) {
			
			if (countDownTimer > 0) {
				Managers.soundManager.PlayClickSound ();
			}

			//change gameState
			gameState = "Scene";

			//hide continue popup
			continuePopupAnim.SetTrigger("Disappear");
			StartCoroutine(DisableGameObjectDelay(continuePopupAnim.gameObject, 0.386f));

			//load gamover
			LoadGameOver();
		}
	}

	/// <summary>
	/// Resumes the run from Continue, keeping the score; Init marks the continue as used.
	/// </summary>
	public void ContinueTheGame() {
		if (gameState.Contains("Continue")) {
			
			Managers.soundManager.PlayStartSound ();

			//change gameState
			gameState = "Scene";


			//hide continue popup
			continuePopupAnim.SetTrigger("Disappear");

			//continue from previous score
			Init (score);
		}
	}

	/// <summary>
	/// Opens the reward popup from any state and remembers that state for HideRewardPopup.
	/// </summary>
	public void ShowRewardPopup() {

		if (!showingSocialBtns) {
			ToggleSocialSettingBtns ();
		}

		Managers.soundManager.PlayGemSound ();

		lastGameState = gameState;

		//change gameState
		gameState = "Reward";

		//show reward popup
		rewardPopupAnim.SetTrigger("Appear");
	}

	/// <summary>
	/// Closes the reward popup and restores the earlier state; only a non-gift reward adds
	/// gemEarnPerVideo gems and resets both ad counters.
	/// </summary>
	public void HideRewardPopup() {

		if (gameState == "Reward") {

			Managers.soundManager.PlayGemSound ();

			gameState = lastGameState;

			rewardPopupAnim.SetTrigger ("Disappear");

			// the gift's gems were given when it opened the popup
			if (!rewardFromGift) {
				CharacterManager.gem += gemEarnPerVideo;

				gemText.text = CharacterManager.gem.ToString();

				Managers.missionManager.gemText.text = gemText.text;

				Managers.characterManager.gemText.text = gemText.text;

				PlayerPrefs.SetInt("Gem", CharacterManager.gem);

				rewardAddAnim.SetTrigger ("Appear");

				sessionSinceLastAds = 0;

				timeSinceLastAds = 0;
			}

			rewardFromGift = false;

			// Refreshes video buttons because the reward may have used the loaded video.
			if (Managers.adsManager.HasIncentivizedAds()) {
				charSelectVideoBtn.SetActive (true);

				if (session % 2 == 0 && session > 0) {
					gameOverVideoBtn.SetActive (true);
				}
				else {
					gameOverVideoBtn.SetActive (false);
				}
			} else {
				charSelectVideoBtn.SetActive (false);
				gameOverVideoBtn.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Opens missions from game over; stopping all coroutines cancels pending delayed steps on this
	/// component, such as deactivations.
	/// </summary>
	public void ShowMissionPopup() {
		if (clickable && gameState == "GameOver") {
			StopAllCoroutines ();

			Managers.soundManager.PlayClickSound ();

			if (!showingSocialBtns) {
				ToggleSocialSettingBtns ();
			}

			Managers.missionManager.gemAddText.text = string.Empty;
			Managers.missionManager.gemCostText.text = string.Empty;

			//change gameState
			gameState = "Mission";

			// set gem text
			CharacterManager.gem = PlayerPrefs.GetInt("Gem");
			gemText.text = CharacterManager.gem.ToString();

			Managers.missionManager.gemText.text = CharacterManager.gem.ToString();

			Managers.characterManager.gemText.text = CharacterManager.gem.ToString();

			Managers.missionManager.skipBtnText.text = "-" + PlayerPrefs.GetInt ("SkipCost").ToString ();

			// show mission panel
			missionPopupAnim.gameObject.SetActive(true);
			missionPopupAnim.SetTrigger("Appear");

			Managers.missionManager.GoToCurrentMissionPos ();

			// When currentMission is past the last mission the skip button is hidden; otherwise it
			// is placed on the current mission's bar.
			if (MissionManager.currentMission < Managers.missionManager.missionStrings.Length) {
				Managers.missionManager.skipBtnHolderRectTransform.anchoredPosition = MissionManager.missionBarGUIs [MissionManager.currentMission].missionBarRectTransform.anchoredPosition;
				Managers.missionManager.skipBtnText.text = "-" + MissionManager.skipCost.ToString ();
			} else {
				Managers.missionManager.skipBtnHolderRectTransform.gameObject.SetActive (false);
			}
		}
	}

	public void HideMissionPopup() {
		if (gameState == "Mission") {
			Managers.soundManager.PlayClickSound ();

			// change back gameState
			gameState = "GameOver";

			// hide popup
			missionPopupAnim.SetTrigger("Disappear");

			// disable popup obj
			StartCoroutine(DisableGameObjectDelay(missionPopupAnim.gameObject, 0.386f));

			if (Managers.missionManager.HasMissionNotification()) {
				missionNotificationAnim.SetTrigger ("Blink");
			}
			else {
				missionNotificationAnim.SetTrigger ("Mute");
			}

			if (Managers.adsManager.HasIncentivizedAds()) {
				if (session % 2 == 0 && session > 0) {
					gameOverVideoBtn.SetActive (true);
				}
				else {
					gameOverVideoBtn.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Opens only from the menu and only while "FinishDailyBonus" is 0.
	/// </summary>
	public void ShowDailyBonusPopup () {
		if (gameState == "Menu" && PlayerPrefs.GetInt("FinishDailyBonus") == 0) {

			//change gameState
			gameState = "DailyBonus";

			dailyBonusAnim.SetTrigger ("Appear");
		}
	}

	public void HideDailyBonusPopup () {
		if (gameState == "DailyBonus") {

			//change gameState
			gameState = "Menu";

			dailyBonusAnim.SetTrigger ("Disappear");
		}
	}

	/// <summary>
	/// One handler opens the car select from GameOver and closes it from any other state back to
	/// GameOver.
	/// </summary>
	public void ToggleCharacterSelectPopup() {
		if (clickable) {

			Managers.soundManager.PlayClickSound ();

			// show panel

			if (gameState == "GameOver") {
				StopAllCoroutines ();

				if (!showingSocialBtns) {
					ToggleSocialSettingBtns ();
				}

				Managers.characterManager.unlockCostText.text = string.Empty;
				Managers.characterManager.videoRewardText.text = string.Empty;

				gameOverVideoBtn.SetActive (false);

				if (Managers.adsManager.HasIncentivizedAds()) {
					charSelectVideoBtn.SetActive (true);
				} else {
					charSelectVideoBtn.SetActive (false);
				}

				//change gameState
				gameState = "CharacterSelect";

				// set gem text
				CharacterManager.gem = PlayerPrefs.GetInt("Gem");
				gemText.text = CharacterManager.gem.ToString();

				Managers.missionManager.gemText.text = gemText.text;

				Managers.characterManager.gemText.text = gemText.text;

				// show selectcharacter panel
				characterSelectAnim.gameObject.SetActive(true);
				characterSelectAnim.SetTrigger("Appear");

				characterSelectBtnText.text = Managers.localizationManager.GetLocalizedString ("CLOSE");

				Managers.characterManager.selectCharBtnCarIcon.gameObject.SetActive (false);

				for (var i = 0; i < Managers.characterManager.charGameOverAnims.Length; i++) {
					// Starts each car animation at a random normalized time so they do not move in
					// step.
					Managers.characterManager.charGameOverAnims [i].Play (0, 0, UnityEngine.Random.value);
				}

			} else {

				//change gameState
				gameState = "GameOver";

				// hide panel
				characterSelectAnim.SetTrigger("Disappear");

				characterSelectBtnText.text = Managers.localizationManager.GetLocalizedString ("CARS");

				Managers.characterManager.selectCharBtnCarIcon.gameObject.SetActive (true);

				StartCoroutine (DisableGameObjectDelay (characterSelectAnim.gameObject, 0.386f));

				if (Managers.adsManager.HasIncentivizedAds()) {
					if (session % 2 == 0 && session > 0) {
						gameOverVideoBtn.SetActive (true);
					}
					else {
						gameOverVideoBtn.SetActive (false);
					}
				}
			}
		}
	}

	IEnumerator DisableGameObjectDelay(GameObject obj, float delay) {
		yield return new WaitForSeconds (delay);
		obj.SetActive (false);
	}

	/// <summary>
	/// Records that rate was clicked before opening the store page.
	/// </summary>
	public void RateUs() {
		if (clickable) {
			PlayerPrefs.SetInt ("ClickRate", 1);
			Managers.soundManager.PlayClickSound ();
			Application.OpenURL (appStoreLink);
		}
	}

	/// <summary>
	/// Sets wentToFBPage even outside CharacterSelect, while the links open only in
	/// CharacterSelect.
	/// </summary>
	public void FollowFacebook() {
		leftApp = false;
		wentToFBPage = true;

		if (gameState == "CharacterSelect") {
			Application.OpenURL ("fb://profile/000000000000000");
			// Opens the app link first, then tries the web page if the app did not take focus.
			StartCoroutine (OpenFacebookWeb());
		}
	}

	public void FollowFacebookWithoutBonus() {
		leftApp = false;

		if (gameState == "GameOver") {
			Application.OpenURL ("fb://profile/000000000000000");
		}
	}

	public void FollowInstagram() {
		leftApp = false;
		wentToInstagramPage = true;

		if (gameState == "CharacterSelect") {
			Application.OpenURL ("https://www.instagram.com/telbetor/");
		}
	}

	/// <summary>
	/// After 1.86 s opens the web page unless a focus change has set leftApp.
	/// </summary>
	IEnumerator OpenFacebookWeb() {
		yield return new WaitForSeconds (1.86f);
		if (!leftApp) {
			Application.OpenURL ("https://www.facebook.com/telbetorgames?fref=ts");
		}
	}

	/// <summary>
	/// Any focus change marks that the app was left; on regaining focus the character unlocks run
	/// for pages the player was sent to.
	/// </summary>
	void OnApplicationFocus(bool focusStatus) {
		StopCoroutine ("OpenFacebookWeb");

		leftApp = true;
		if (focusStatus) {
			if (wentToFBPage) {
				Managers.characterManager.UnlockCharacterFacebook ();
			}

			if (wentToInstagramPage) {
				Managers.characterManager.UnlockCharacterInstagram ();
			}
		}
	}
}
