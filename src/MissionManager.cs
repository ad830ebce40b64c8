/*
 * Runs a linear chain of missions. The state is the active mission index, a progress counter for
 * it, and per-mission claimed and skipped flags, all saved in PlayerPrefs and mirrored in static
 * fields. On Awake it loads that state, lays out one bar per mission by cloning a prefab down a
 * scroll content, and styles each bar as done, skipped, current or locked. Outside code calls the
 * Check methods with the last run's score or gems, and the case list holding the current index
 * decides whether the mission finishes outright or its progress moves toward a target.
 * FinishMission advances the index and leaves a claim button that Claim pays out later, while
 * SkipMission spends gems to advance with no reward.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MissionManager : MonoBehaviour
{
	/// <summary>
	/// Index of the active mission. Once every mission is done it equals missionStrings.Length, so
	/// each method checks it against that length before indexing the bars.
	/// </summary>
	public static int currentMission;
	/// <summary>
	/// Progress toward missionTargetNumbers[currentMission]. It holds a count of qualifying runs or
	/// a running sum, depending on which check method handles the mission, and is reset to 0
	/// whenever the index advances.
	/// </summary>
	public static int progress;
	/// <summary>
	/// Holds 1 once a finished mission's reward has been taken or the mission was skipped, and 0
	/// while a reward waits. Awake sizes it to the mission count.
	/// </summary>
	public static int[] missionClaimed;
	public static int[] missionSkipped;
	/// <summary>
	/// One bar per mission. Slot 0 is the scene prefab itself and the rest are clones, all built in
	/// PrepareMissionSystem.
	/// </summary>
	public static MissionBarGUI[] missionBarGUIs;
	/// <summary>
	/// Gem price of the next skip. It grows by skipCostIncrement after each skip and is saved under
	/// "SkipCost".
	/// </summary>
	public static int skipCost;

	public ScrollRect missionScrollRect;
	public Color finishedMissionBarColor;
	public Color currentMissionBarColor;
	public Color nextMissionBarColor;
	public Color skipColor;
	public Color darkColor;
	/// <summary>
	/// These arrays are indexed in step with missionStrings, whose length sets the mission count.
	/// missionPointNumbers is the score or gem threshold a single run must reach, and
	/// missionTargetNumbers is what progress must reach.
	/// </summary>
	public int[] missionRewardGems;
	public string[] missionStrings;
	public int[] missionTargetNumbers;
	public int[] missionPointNumbers;
	/// <summary>
	/// Number of bars the scroll view shows at once, used to centre the current bar.
	/// </summary>
	public int visibleMissionCount;

	public Animator gemAddAnim;
	public Text gemAddText;
	public Animator gemCostAnim;
	public Text gemCostText;
	public Text gemText;
	public Animator coinTextBlinkAnim;
	public Text missionStatusText;

	public MissionBarGUI missionBarGUIPrefab;
	/// <summary>
	/// Vertical distance between consecutive bars in UI units.
	/// </summary>
	public int missionBarGap;
	public Transform missionContentTransform;
	public RectTransform skipBtnRectTransform;
	public RectTransform skipBtnHolderRectTransform;
	public RectTransform contentRectTransform;
	public RectTransform btnSkipTextRectTransform;

	public Text skipBtnText;
	public Text skipBtnTitleText;
	/// <summary>
	/// A skip costs this much when no saved cost exists.
	/// </summary>
	public int startSkipCost;
	public int skipCostIncrement;

	/// <summary>
	/// The two arrays are allocated first because PrepareMissionSystem writes into them.
	/// </summary>
	void Awake ()
	{
		missionClaimed = new int[missionStrings.Length];
		missionSkipped = new int[missionStrings.Length];
		gemText.text = PlayerPrefs.GetInt ("Gem").ToString ();
		PrepareMissionSystem ();
	}

	/// <summary>
	/// Returns true if any mission before the current one has a saved claimed flag of 0, meaning a
	/// finished reward not yet taken. Skipped missions are saved as claimed, so they never count.
	/// </summary>
	public bool HasMissionNotification ()
	{
		for (int i = 0; i < currentMission; i++) {

			if (PlayerPrefs.GetInt ("MissionClaimed" + i.ToString ()) == 0) {
			
				return true;
			}
			
		}

		return false;
	}

	/// <summary>
	/// Charges skipCost gems, marks the current mission skipped and claimed so no reward can be
	/// taken, then advances the index and raises the price. Example: skipCost 30, increment 10 and
	/// 100 gems leave 70 gems, and the next skip costs 40. With too few gems it only blinks the
	/// counter and plays an error sound.
	/// </summary>
	public void SkipMission ()
	{
		if (CharacterManager.gem >= skipCost) {

			Managers.soundManager.PlayClickSound ();
			CharacterManager.gem -= skipCost;
			PlayerPrefs.SetInt ("Gem", CharacterManager.gem);
			gemText.text = CharacterManager.gem.ToString ();
			Managers.sceneManager.gemText.text = gemText.text;
			Managers.characterManager.gemText.text = gemText.text;
			gemCostText.text = "-" + skipCost.ToString ();
			gemCostAnim.SetTrigger ("Appear");
			// The old bar gets skip styling before the index moves on.
			missionBarGUIs [currentMission].numberBGCircle.color = darkColor;
			missionBarGUIs [currentMission].numberText.color = skipColor;
			missionBarGUIs [currentMission].barImg.color = skipColor;
			missionBarGUIs [currentMission].skippedTextRectTransform.gameObject.SetActive (true);
			missionBarGUIs [currentMission].gemIconRectTransform.gameObject.SetActive (false);
			missionBarGUIs [currentMission].progressText.text = string.Empty;
			// Both flags are written before the increment so they land on the skipped mission's
			// keys.
			PlayerPrefs.SetInt ("MissionSkipped" + currentMission.ToString (), 1);
			missionSkipped [currentMission] = 1;
			PlayerPrefs.SetInt ("MissionClaimed" + currentMission.ToString (), 1);
			currentMission++;
			skipCost += skipCostIncrement;
			PlayerPrefs.SetInt ("SkipCost", skipCost);
			PlayerPrefs.SetInt ("CurrentMission", currentMission);

			// If the skipped mission was the last, there is no next bar to style, so the skip
			// button is hidden.
			if (currentMission < missionStrings.Length) {

				missionBarGUIs [currentMission].numberBGCircle.color = Color.white;
				missionBarGUIs [currentMission].numberText.color = currentMissionBarColor;
				missionBarGUIs [currentMission].barImg.color = currentMissionBarColor;
				missionBarGUIs [currentMission].missionText.text = Managers.localizationManager.GetLocalizedString (missionStrings [currentMission]);
				missionBarGUIs [currentMission].gemIconRectTransform.gameObject.SetActive (true);
				progress = 0;
				PlayerPrefs.SetInt ("Progress", progress);
				missionBarGUIs [currentMission].progressText.text = "0/" + missionTargetNumbers [currentMission].ToString ();
				// The skip button moves onto the new current bar.
				skipBtnHolderRectTransform.anchoredPosition = missionBarGUIs [currentMission].missionBarRectTransform.anchoredPosition;
				skipBtnText.text = "-" + skipCost.ToString ();
				missionStatusText.text = missionBarGUIs [currentMission].missionText.text + "\n" + missionBarGUIs [currentMission].progressText.text;

			} else {

				skipBtnHolderRectTransform.gameObject.SetActive (false);
				missionStatusText.text = string.Empty;
			
			}

		} else {

			coinTextBlinkAnim.SetTrigger ("Blink");
			Managers.soundManager.PlayWrongClickSound ();

		}
	}

	/// <summary>
	/// Loads saved state and adjusts the layout for language and screen shape. It then builds and
	/// styles the bars, and finishes the current mission at once if its saved progress already
	/// meets the target.
	/// </summary>
	void PrepareMissionSystem ()
	{
		gemText.text = PlayerPrefs.GetInt ("Gem").ToString ();
		currentMission = PlayerPrefs.GetInt ("CurrentMission");
		progress = PlayerPrefs.GetInt ("Progress");
		skipCost = PlayerPrefs.GetInt ("SkipCost");

		// A stored 0 is also what GetInt returns for a missing key, so the starting price applies
		// until a skip has been bought.
		if (skipCost == 0) {
			skipCost = startSkipCost;
		}

		skipBtnText.text = "-" + skipCost.ToString ();

		if (currentMission < missionStrings.Length) {

			// Provisional text built from the raw key. The styling loop below replaces it with the
			// localized string.
			missionStatusText.text = missionStrings [currentMission] + "\n" + progress.ToString () + "/" + missionTargetNumbers [currentMission].ToString ();

		} else {

			missionStatusText.text = string.Empty;
		
		}

		// Sizes the content to fit every bar: 38.6 plus 198 per mission, so 10 missions give
		// 2018.6.
		contentRectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, 38.6f + 198 * missionStrings.Length);

		// French and Vietnamese get smaller fonts and shifted text on the skip and claim buttons.
		// The prefab is edited here, so every clone made later in this method inherits the change.
		if (Application.systemLanguage == SystemLanguage.French || Application.systemLanguage == SystemLanguage.Vietnamese) {

			skipBtnTitleText.fontSize = 58;
			missionBarGUIPrefab.claimBtnText.fontSize = 40;

			if ((float)Screen.height / Screen.width > 1.98f) {
			
				missionBarGUIPrefab.claimBtnTextRectTransform.anchoredPosition = 68 * Vector2.right + missionBarGUIPrefab.claimBtnTextRectTransform.anchoredPosition.y * Vector2.up;
				btnSkipTextRectTransform.anchoredPosition = 46 * Vector2.right + btnSkipTextRectTransform.anchoredPosition.y * Vector2.up;

			} else {

				missionBarGUIPrefab.claimBtnTextRectTransform.anchoredPosition = 80 * Vector2.right + missionBarGUIPrefab.claimBtnTextRectTransform.anchoredPosition.y * Vector2.up;
				btnSkipTextRectTransform.anchoredPosition = 68 * Vector2.right + btnSkipTextRectTransform.anchoredPosition.y * Vector2.up;
			
			}
		}

		// The height-to-width ratio picks a layout: above 1.98 (2160/1080 = 2.0), above 1.48 and
		// below 1.68 (1.6), or at most 1.48 (4:3 ≈ 1.33). Ratios from 1.68 to 1.98, such as 16:9 ≈
		// 1.78, keep the positions set in the scene.
		if ((float)Screen.height / Screen.width > 1.98f) {
		
			skipBtnRectTransform.anchoredPosition = Vector2.right * 616 + Vector2.up * skipBtnRectTransform.anchoredPosition.y;

		} else if ((float)Screen.height / Screen.width > 1.48f) {

			if ((float)Screen.height / Screen.width < 1.68f) {

				skipBtnRectTransform.anchoredPosition = Vector2.right * 944 + Vector2.up * skipBtnRectTransform.anchoredPosition.y;

			}

		} else {

			skipBtnRectTransform.anchoredPosition = Vector2.right * 1030 + Vector2.up * skipBtnRectTransform.anchoredPosition.y;

		}

		// The same ratio bands are applied to the prefab's parts so the clones inherit them.
		if ((float)Screen.height / Screen.width > 1.98f) {

			missionBarGUIPrefab.missionBarRectTransform.anchoredPosition = Vector2.right * 220 + Vector2.up * missionBarGUIPrefab.missionBarRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.claimBtnRectTransform.anchoredPosition = Vector2.right * 476 + Vector2.up * missionBarGUIPrefab.claimBtnRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.missionTextRectTransform.anchoredPosition = Vector2.right * 156 + Vector2.up * missionBarGUIPrefab.missionTextRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.progressTextRectTransform.anchoredPosition = Vector2.right * 156 + Vector2.up * missionBarGUIPrefab.progressTextRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.checkedIconRectTransform.anchoredPosition = Vector2.right * 612 + Vector2.up * missionBarGUIPrefab.checkedIconRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.skippedTextRectTransform.anchoredPosition = Vector2.right * 512 + Vector2.up * missionBarGUIPrefab.skippedTextRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.missionTextRectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, 360);

		} else if ((float)Screen.height / Screen.width > 1.48f) {

			if ((float)Screen.height / Screen.width < 1.68f) {

				missionBarGUIPrefab.missionBarRectTransform.anchoredPosition = Vector2.right * 38 + Vector2.up * missionBarGUIPrefab.missionBarRectTransform.anchoredPosition.y;
				missionBarGUIPrefab.claimBtnRectTransform.anchoredPosition = Vector2.right * 748 + Vector2.up * missionBarGUIPrefab.claimBtnRectTransform.anchoredPosition.y;
				missionBarGUIPrefab.missionTextRectTransform.anchoredPosition = Vector2.right * 210 + Vector2.up * missionBarGUIPrefab.missionTextRectTransform.anchoredPosition.y;
				missionBarGUIPrefab.progressTextRectTransform.anchoredPosition = Vector2.right * 210 + Vector2.up * missionBarGUIPrefab.progressTextRectTransform.anchoredPosition.y;
				missionBarGUIPrefab.checkedIconRectTransform.anchoredPosition = Vector2.right * 868 + Vector2.up * missionBarGUIPrefab.checkedIconRectTransform.anchoredPosition.y;
				missionBarGUIPrefab.skippedTextRectTransform.anchoredPosition = Vector2.right * 812 + Vector2.up * missionBarGUIPrefab.skippedTextRectTransform.anchoredPosition.y;
				missionBarGUIPrefab.missionTextRectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, 548);

			}

		} else {

			missionBarGUIPrefab.missionBarRectTransform.anchoredPosition = Vector2.right * -16 + Vector2.up * missionBarGUIPrefab.missionBarRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.claimBtnRectTransform.anchoredPosition = Vector2.right * 820 + Vector2.up * missionBarGUIPrefab.claimBtnRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.missionTextRectTransform.anchoredPosition = Vector2.right * 208 + Vector2.up * missionBarGUIPrefab.missionTextRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.progressTextRectTransform.anchoredPosition = Vector2.right * 208 + Vector2.up * missionBarGUIPrefab.progressTextRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.checkedIconRectTransform.anchoredPosition = Vector2.right * 948 + Vector2.up * missionBarGUIPrefab.checkedIconRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.skippedTextRectTransform.anchoredPosition = Vector2.right * 886 + Vector2.up * missionBarGUIPrefab.skippedTextRectTransform.anchoredPosition.y;
			missionBarGUIPrefab.missionTextRectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, 612);

		}

		missionBarGUIs = new MissionBarGUI [missionStrings.Length];
		// Slot 0 reuses the scene prefab, which is why the prefab is edited before any cloning.
		missionBarGUIs [0] = missionBarGUIPrefab;

		for (int i = 1; i < missionBarGUIs.Length; i++) {

			missionBarGUIs [i] = Instantiate (missionBarGUIPrefab, Vector3.zero, Quaternion.identity);
			// The claim button's name holds its mission index, and Claim parses it back.
			missionBarGUIs [i].btnClaim.name = i.ToString ();

			// Displayed numbers are one-based and padded to two digits: index 3 shows "04" and
			// index 9 shows "10".
			if (i >= 9) {
				missionBarGUIs [i].numberText.text = (i + 1).ToString ();
			} else {
				missionBarGUIs [i].numberText.text = "0" + (i + 1).ToString ();
			}
				
			missionBarGUIs [i].gemIconText.text = "+" + missionRewardGems [i].ToString ();
			missionBarGUIs [i].transform.SetParent (missionContentTransform, false);
			// Each clone sits missionBarGap below the previous one, so bar i ends up i gaps below
			// bar 0.
			missionBarGUIs [i].GetComponent<RectTransform> ().anchoredPosition = missionBarGUIs [i - 1].GetComponent<RectTransform> ().anchoredPosition + missionBarGap * Vector2.down;

		}

		// Moving the skip button into the scroll content makes it scroll with the bars and places
		// it in the bars' coordinate space.
		skipBtnHolderRectTransform.transform.SetParent (missionContentTransform);

		if (currentMission < missionStrings.Length) {
			skipBtnHolderRectTransform.anchoredPosition = missionBarGUIs [currentMission].missionBarRectTransform.anchoredPosition;
		} else {
			skipBtnHolderRectTransform.gameObject.SetActive (false);
		}

		for (int i = 0; i < missionStrings.Length; i++) {
			
			// The current bar shows live progress with no claim button and also sets the status
			// text.
			if (i == currentMission) {

				missionBarGUIs [i].barImg.color = currentMissionBarColor;
				missionBarGUIs [i].progressText.text = progress.ToString () + "/" + missionTargetNumbers [i].ToString ();
				missionBarGUIs [i].checkedIconRectTransform.gameObject.SetActive (false);
				missionBarGUIs [i].claimBtnRectTransform.gameObject.SetActive (false);
				missionBarGUIs [i].missionText.text = Managers.localizationManager.GetLocalizedString (missionStrings [i]);
				missionBarGUIs [i].numberBGCircle.color = Color.white;
				missionBarGUIs [i].numberText.color = currentMissionBarColor;
				missionStatusText.text = missionBarGUIs [i].missionText.text + "\n" + missionBarGUIs [i].progressText.text;

			} else {

				missionBarGUIs [i].numberBGCircle.color = darkColor;
				missionBarGUIs [i].numberText.color = nextMissionBarColor;

				// Earlier missions read their saved skipped flag first. The claimed flag is read
				// only when the mission was not skipped, and it picks between the check icon and a
				// claim button with "DONE".
				if (i < currentMission) {

					missionBarGUIs [i].missionText.text = Managers.localizationManager.GetLocalizedString (missionStrings [i]);
					missionSkipped [i] = PlayerPrefs.GetInt ("MissionSkipped" + i.ToString ());

					if (missionSkipped [i] == 1) {

						missionBarGUIs [i].barImg.color = skipColor;
						missionBarGUIs [i].progressText.text = string.Empty;
						missionBarGUIs [i].skippedTextRectTransform.gameObject.SetActive (true);
						missionBarGUIs [i].gemIconRectTransform.gameObject.SetActive (false);
						missionBarGUIs [i].checkedIconRectTransform.gameObject.SetActive (false);
						missionBarGUIs [i].claimBtnRectTransform.gameObject.SetActive (false);

					} else {

						missionBarGUIs [i].barImg.color = finishedMissionBarColor;
						missionBarGUIs [i].progressText.text = string.Empty;
						missionClaimed [i] = PlayerPrefs.GetInt ("MissionClaimed" + i.ToString ());

						if (missionClaimed [i] == 1) {

							missionBarGUIs [i].gemIconRectTransform.gameObject.SetActive (false);
							missionBarGUIs [i].checkedIconRectTransform.gameObject.SetActive (true);
							missionBarGUIs [i].claimBtnRectTransform.gameObject.SetActive (false);
							missionBarGUIs [i].gemIconRectTransform.gameObject.SetActive (false);

						} else {

							missionBarGUIs [i].gemIconRectTransform.gameObject.SetActive (true);
							missionBarGUIs [i].checkedIconRectTransform.gameObject.SetActive (false);
							missionBarGUIs [i].claimBtnRectTransform.gameObject.SetActive (true);
							missionBarGUIs [i].gemIconRectTransform.gameObject.SetActive (true);
							missionBarGUIs [i].progressText.text = Managers.localizationManager.GetLocalizedString ("DONE");
						}
					}

				} else {

					// Missions after the current one stay hidden behind "N/A" with no icons.
					missionBarGUIs [i].barImg.color = nextMissionBarColor;
					missionBarGUIs [i].progressText.text = "N/A";
					missionBarGUIs [i].missionText.text = "N/A";
					missionBarGUIs [i].gemIconRectTransform.gameObject.SetActive (false);
					missionBarGUIs [i].checkedIconRectTransform.gameObject.SetActive (false);
					missionBarGUIs [i].claimBtnRectTransform.gameObject.SetActive (false);

				}
			}
		}

		// Saved progress already at or past the target finishes the mission right away.
		if (currentMission < missionStrings.Length && progress >= missionTargetNumbers [currentMission]) {
			FinishMission ();
		}
		
	}
	
	/// <summary>
	/// For the first case list, one run scoring at least missionPointNumbers finishes the mission.
	/// For the second list, the gems collected in the last run must reach that threshold. Indices
	/// not listed do nothing here.
	/// </summary>
	public void CheckOneShotMissions ()
	{
		switch (currentMission) {
		
		case 64:
		case 0:
		case 10:
		case 16:
		case 26:
		case 35:
		case 43:
		case 57:
		case 74:
		case 81:
		case 49:

			if (SceneManager.score >= missionPointNumbers [currentMission]) {
				FinishMission ();
			}

			break;

		case 63:
		case 65:
		case 1:
		case 8:
		case 19:
		case 28:
		case 33:
		case 44:
		case 54:
		case 71:
		case 84:

			if (CharacterManager.lastGemCollected >= missionPointNumbers [currentMission]) {
				FinishMission ();
			}

			break;
		}	
	}

	/// <summary>
	/// Each run that meets the threshold adds one to progress, and the mission finishes when
	/// progress reaches its target. With threshold 500 and target 3, three runs of 500 or more
	/// finish it, even if failing runs come between them.
	/// </summary>
	public void CheckRepeatMissions ()
	{
		switch (currentMission) {
		
		case 53:
		case 58:
		case 29:
		case 5:
		case 13:
		case 20:
		case 39:
		case 69:
		case 75:
		case 85:
		case 45:
			
			if (SceneManager.score >= missionPointNumbers [currentMission]) {

				progress++;
				PlayerPrefs.SetInt ("Progress", progress);
				missionBarGUIs [currentMission].progressText.text = progress.ToString () + "/" + missionTargetNumbers [currentMission].ToString ();
				missionStatusText.text = missionBarGUIs [currentMission].missionText.text + "\n" + missionBarGUIs [currentMission].progressText.text;

				if (progress >= missionTargetNumbers [currentMission]) {
					FinishMission ();
				}
			}
			
			break;
			
		case 51:
		case 52:
		case 56:
		case 27:
		case 32:
		case 3:
		case 11:
		case 17:
		case 40:
		case 68:
		case 76:
		case 86:
			
			if (CharacterManager.lastGemCollected >= missionPointNumbers [currentMission]) {

				progress++;
				PlayerPrefs.SetInt ("Progress", progress);
				missionBarGUIs [currentMission].progressText.text = progress.ToString () + "/" + missionTargetNumbers [currentMission].ToString ();
				missionStatusText.text = missionBarGUIs [currentMission].missionText.text + "\n" + missionBarGUIs [currentMission].progressText.text;

				if (progress >= missionTargetNumbers [currentMission]) {
					FinishMission ();
				}
			}
			
			break;
		}	
	}

	/// <summary>
	/// Works like the repeat check, except a failing run resets progress to 0, so the qualifying
	/// runs must come in a row. With target 3, the sequence pass, pass, fail leaves progress at 0.
	/// </summary>
	public void CheckRepeatConsecutivelyMissions ()
	{
		switch (currentMission) {
		
		case 7:
		case 15:
		case 22:
		case 31:
		case 37:
		case 47:
		case 62:
		case 67:
		case 79:
		case 55:
		case 87:
			
			if (SceneManager.score >= missionPointNumbers [currentMission]) {
				
				progress++;
				PlayerPrefs.SetInt ("Progress", progress);
				missionBarGUIs [currentMission].progressText.text = progress.ToString () + "/" + missionTargetNumbers [currentMission].ToString ();
				missionStatusText.text = missionBarGUIs [currentMission].missionText.text + "\n" + missionBarGUIs [currentMission].progressText.text;

				if (progress >= missionTargetNumbers [currentMission]) {
					FinishMission ();
				}

			} else {

				progress = 0;
				PlayerPrefs.SetInt ("Progress", progress);
				missionBarGUIs [currentMission].progressText.text = "0/" + missionTargetNumbers [currentMission].ToString ();
				missionStatusText.text = missionBarGUIs [currentMission].missionText.text + "\n" + missionBarGUIs [currentMission].progressText.text;

			}
			
			break;
			
		case 6:
		case 14:
		case 23:
		case 30:
		case 38:
		case 46:
		case 60:
		case 66:
		case 82:
		case 73:
			
			if (CharacterManager.lastGemCollected >= missionPointNumbers [currentMission]) {
				
				progress++;
				PlayerPrefs.SetInt ("Progress", progress);
				missionBarGUIs [currentMission].progressText.text = progress.ToString () + "/" + missionTargetNumbers [currentMission].ToString ();
				missionStatusText.text = missionBarGUIs [currentMission].missionText.text + "\n" + missionBarGUIs [currentMission].progressText.text;

				if (progress >= missionTargetNumbers [currentMission]) {
					FinishMission ();
				}

			} else {

				progress = 0;
				PlayerPrefs.SetInt ("Progress", progress);
				missionBarGUIs [currentMission].progressText.text = "0/" + missionTargetNumbers [currentMission].ToString ();
				missionStatusText.text = missionBarGUIs [currentMission].missionText.text + "\n" + missionBarGUIs [currentMission].progressText.text;

			}
			
			break;
		}	
	}

	/// <summary>
	/// Adds the whole run's score or gem count to progress with no threshold. With target 1000,
	/// runs of 400 and 700 reach 1100 and finish the mission.
	/// </summary>
	public void CheckTotalMissions ()
	{
		switch (currentMission) {
		
		case 77:
		case 83:
		case 2:
		case 12:
		case 18:
		case 24:
		case 34:
		case 42:
		case 50:
		case 61:
		case 70:
			
			progress += SceneManager.score;
			PlayerPrefs.SetInt ("Progress", progress);
			missionBarGUIs [currentMission].progressText.text = progress.ToString () + "/" + missionTargetNumbers [currentMission].ToString ();
			missionStatusText.text = missionBarGUIs [currentMission].missionText.text + "\n" + missionBarGUIs [currentMission].progressText.text;

			if (progress >= missionTargetNumbers [currentMission]) {
				FinishMission ();
			}
			
			break;
			
		case 78:
		case 80:
		case 4:
		case 9:
		case 21:
		case 25:
		case 36:
		case 41:
		case 48:
		case 59:
		case 72:
			
			progress += CharacterManager.lastGemCollected;
			PlayerPrefs.SetInt ("Progress", progress);
			missionBarGUIs [currentMission].progressText.text = progress.ToString () + "/" + missionTargetNumbers [currentMission].ToString ();
			missionStatusText.text = missionBarGUIs [currentMission].missionText.text + "\n" + missionBarGUIs [currentMission].progressText.text;

			if (progress >= missionTargetNumbers [currentMission]) {
				FinishMission ();
			}
			
			break;
		}	
	}

	public void GoToCurrentMissionPos ()
	{
		// The scroll happens in a coroutine after a wait of 0.128 seconds.
		StartCoroutine (GoToCurrentMissionDelay ());
	}

	IEnumerator GoToCurrentMissionDelay ()
	{
		yield return new WaitForSeconds (0.128f);
		// A normalized position of 1 is the top of the list. Example: with 20 missions, 5 visible
		// and current 10, the value is 1 - (10 - 2.5) / 15 = 0.5.
		missionScrollRect.verticalNormalizedPosition = 1f - ((currentMission - visibleMissionCount * 0.5f) / (missionStrings.Length - visibleMissionCount));
	}

	/// <summary>
	/// Marks the current bar done with a claim button and saves its claimed flag as 0. It then
	/// advances the index and sets up the next bar, or hides the skip button if none is left.
	/// </summary>
	public void FinishMission ()
	{
		missionBarGUIs [currentMission].barImg.color = finishedMissionBarColor;
		missionBarGUIs [currentMission].claimBtnRectTransform.gameObject.SetActive (true);
		missionBarGUIs [currentMission].numberBGCircle.color = darkColor;
		missionBarGUIs [currentMission].progressText.text = Managers.localizationManager.GetLocalizedString ("DONE");
		missionBarGUIs [currentMission].numberText.color = nextMissionBarColor;
		// A claimed flag of 0 is what HasMissionNotification and the styling loop read as an
		// unclaimed reward.
		missionClaimed [currentMission] = 0;
		PlayerPrefs.SetInt ("MissionClaimed" + currentMission.ToString(), 0);
		currentMission++;
		PlayerPrefs.SetInt ("CurrentMission", currentMission);

		if (currentMission < missionStrings.Length) {

			missionBarGUIs [currentMission].barImg.color = currentMissionBarColor;
			progress = 0;
			PlayerPrefs.SetInt ("Progress", progress);
			missionBarGUIs [currentMission].progressText.text = "0/" + missionTargetNumbers [currentMission].ToString ();
			missionBarGUIs [currentMission].missionText.text = Managers.localizationManager.GetLocalizedString (missionStrings [currentMission]);
			missionBarGUIs [currentMission].numberBGCircle.color = Color.white;
			missionBarGUIs [currentMission].numberText.color = currentMissionBarColor;
			missionBarGUIs [currentMission].gemIconRectTransform.gameObject.SetActive (true);
			missionStatusText.text = missionBarGUIs [currentMission].missionText.text + "\n" + missionBarGUIs [currentMission].progressText.text;

		} else {

			skipBtnHolderRectTransform.gameObject.SetActive (false);
			missionStatusText.text = string.Empty;
		}
		
	}

	public void Claim ()
	{
		Managers.soundManager.PlayGemSound ();
		// The mission index comes from the clicked button's name, which was set when the bars were
		// built.
		int claimedMission = int.Parse (EventSystem.current.currentSelectedGameObject.name);
		PlayerPrefs.SetInt ("MissionClaimed" + claimedMission.ToString (), 1);
		CharacterManager.gem += missionRewardGems [claimedMission];
		PlayerPrefs.SetInt ("Gem", CharacterManager.gem);
		// The chained assignment keeps all three gem labels in step.
		Managers.sceneManager.gemText.text = Managers.characterManager.gemText.text = gemText.text = CharacterManager.gem.ToString ();
		missionBarGUIs [claimedMission].claimBtnRectTransform.gameObject.SetActive (false);
		missionBarGUIs [claimedMission].checkedIconRectTransform.gameObject.SetActive (true);
		missionBarGUIs [claimedMission].gemIconRectTransform.gameObject.SetActive (false);
		missionBarGUIs [claimedMission].progressText.text = string.Empty;
		gemAddText.text = "+" + missionRewardGems [claimedMission].ToString ();
		gemAddAnim.SetTrigger ("Appear");

	}

	/// <summary>
	/// Sets the gem count and its saved value to 99999.
	/// </summary>
	public void PepperoniPizza ()
	{
		CharacterManager.gem = 99999;
		PlayerPrefs.SetInt ("Gem", 99999);
	}
}
