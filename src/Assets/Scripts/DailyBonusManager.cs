using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class DailyBonusManager : MonoBehaviour {

	public int[] dailyBonusGems;
	public Text bonusText;
	// The popup opens once the menu has come in.
	public float popupDelay;

	// Once a calendar day, until the last day of the table has been given.
	public void GetDailyBonusInfo(){
		// Whole days since DateTime.MinValue by the local date, so the next bonus comes after
		// local midnight, not 24 hours after the last one.
		int today = (DateTime.Today - DateTime.MinValue).Days;

		int day = PlayerPrefs.GetInt("DailyBonusDay");

		// The finish flag is saved once the popup shows; the day counter also tells the table is used up.
		if(PlayerPrefs.GetInt("FinishDailyBonus") == 0 && day < dailyBonusGems.Length && PlayerPrefs.GetInt("DailyBonusDate") != today){
			CharacterManager.gem += dailyBonusGems[day];
			PlayerPrefs.SetInt("Gem", CharacterManager.gem);

			Managers.sceneManager.gemText.text = CharacterManager.gem.ToString();
			Managers.missionManager.gemText.text = CharacterManager.gem.ToString();
			Managers.characterManager.gemText.text = CharacterManager.gem.ToString();

			bonusText.text = "+" + dailyBonusGems[day].ToString();

			// Saved before the popup delay, so closing the game before the popup still uses up
			// that day.
			PlayerPrefs.SetInt("DailyBonusDay", day + 1);
			PlayerPrefs.SetInt("DailyBonusDate", today);

			StartCoroutine(ShowPopupDelay(day + 1 >= dailyBonusGems.Length));
		}
	}

	IEnumerator ShowPopupDelay(bool lastDay){
		yield return new WaitForSeconds(popupDelay);

		Managers.sceneManager.ShowDailyBonusPopup();

		if(lastDay){
			PlayerPrefs.SetInt("FinishDailyBonus", 1);
		}
	}
}
