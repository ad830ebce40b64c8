/*
 * Puts each enemy back on its start point on Init and shows enemies only in arena mode; in play
 * they head straight for the car once it is ready.
 */
using UnityEngine;

public class EnemyManager : MonoBehaviour {

	const int NORMAL = 0;
	const int ARENA = 1;

	public Transform[] enemies;
	public Transform[] enemyStartPoints;
	public float speed;

	public void Init(){
		for(int i = 0; i < enemies.Length; i++){
			// enemyStartPoints must be at least as long as enemies, pairing by index.
			enemies[i].position = enemyStartPoints[i].position;
			enemies[i].gameObject.SetActive(GameModeManager.gameMode == ARENA);
		}
	}

	void Update(){
		if(GameModeManager.gameMode == ARENA && SceneManager.gameState == "Scene" && CharacterManager.isAlive && CharacterManager.isReady){
			Vector3 car = Managers.characterManager.charAnim.transform.position;
			for(int i = 0; i < enemies.Length; i++){
				// MoveTowards never passes the car; at speed 0.3 and 1/60 s a frame that is 0.005
				// per frame.
				enemies[i].position = Vector3.MoveTowards(enemies[i].position, car, speed * Time.deltaTime);
			}
		}
	}
}
