/*
 * Shown only while the special character is still locked; entering it during a run unlocks that
 * character and hides the chamber.
 */
using UnityEngine;

public class SecretChamber : MonoBehaviour {

	public void Init(){
		gameObject.SetActive(PlayerPrefs.GetInt("SpecialCharUnlocked") == 0);
	}

	void OnTriggerEnter2D(Collider2D other){
		if(SceneManager.gameState == "Scene" && CharacterManager.isAlive && other.tag == "Character"){
			Managers.characterManager.UnlockSpecialCharacter();
			gameObject.SetActive(false);
		}
	}
}
