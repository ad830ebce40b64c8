using UnityEngine;

public class Arena : MonoBehaviour {

	const int NORMAL = 0;
	const int ARENA = 1;

	public Collider2D arenaCollider;

	public void Init(){
		gameObject.SetActive(GameModeManager.gameMode == ARENA);

		// CharacterManager.SlowlyAppear enables it once the car is ready.
		arenaCollider.enabled = false;
	}
}
