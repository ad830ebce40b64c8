using UnityEngine;

// The start line: the car is ready, and steers and scores, once it crosses it.
public class StartTrigger : MonoBehaviour {

	void OnTriggerEnter2D(Collider2D other){
		if(SceneManager.gameState == "Scene" && CharacterManager.isAlive && other.tag == "Character"){
			CharacterManager.isReady = true;
		}
	}
}
