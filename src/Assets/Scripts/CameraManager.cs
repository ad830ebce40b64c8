/*
 * Places the camera at the car's start, or the arena start in arena mode, on Init; afterwards
 * LateUpdate eases it toward the car while a run is on and the car is alive.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {

	const int NORMAL = 0;
	const int ARENA = 1;

	public Animator cameraAnim;
	public float followSpeed;

	public void Init(){
		Vector3 start = CharacterManager.startPos;
		if(GameModeManager.gameMode == ARENA){
			start = Managers.characterManager.arenaStartPosTransform.position;
		}
		// Only x and y change, keeping the camera's z in front of the play plane.
		transform.position = new Vector3(start.x, start.y, transform.position.z);
	}

	void LateUpdate(){
		if(SceneManager.gameState == "Scene" && CharacterManager.isAlive){
			Vector3 car = Managers.characterManager.charAnim.transform.position;
			// At followSpeed 6 and a 1/60 s frame the camera closes 10 percent of the gap to the
			// car each frame.
			transform.position = Vector3.Lerp(transform.position, new Vector3(car.x, car.y, transform.position.z), followSpeed * Time.deltaTime);
		}
	}

	public void Shake(){
		cameraAnim.SetTrigger("Shake");
	}
}
