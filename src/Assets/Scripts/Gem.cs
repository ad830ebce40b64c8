/*
 * When the car enters an active gem during a run, the gem is spent: it plays its disappear
 * animation, the gem count and the per-run count go up, the total is saved, three gem texts are
 * updated and a sound plays.
 */
using UnityEngine;

public class Gem : MonoBehaviour {

	public Animator anim;
	public bool isActive;

	void OnTriggerEnter2D(Collider2D other){
		if(isActive && SceneManager.gameState == "Scene" && CharacterManager.isAlive && other.tag == "Character"){
			// Cleared first so a second trigger on the same gem counts nothing.
			isActive = false;
			anim.SetTrigger("Disappear");

			CharacterManager.gem++;
			CharacterManager.lastGemCollected++;
			PlayerPrefs.SetInt("Gem", CharacterManager.gem);

			Managers.sceneManager.gemText.text = CharacterManager.gem.ToString();
			Managers.missionManager.gemText.text = CharacterManager.gem.ToString();
			Managers.characterManager.gemText.text = CharacterManager.gem.ToString();

			Managers.soundManager.PlayGemSound();
		}
	}
}
