/*
 * An active shield the car enters during a run is spent, and turns on protect mode unless it is
 * already on, in which case the shield is used up with no effect.
 */
using UnityEngine;

public class Shield : MonoBehaviour {

	public Animator anim;
	public bool isActive;

	void OnTriggerEnter2D(Collider2D other){
		if(isActive && SceneManager.gameState == "Scene" && CharacterManager.isAlive && other.tag == "Character"){
			isActive = false;
			anim.SetTrigger("Disappear");

			if(!CharacterManager.protectMode){
				Managers.characterManager.EnableProtectMode();
			}
		}
	}
}
