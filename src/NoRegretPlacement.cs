/*
 * When the character touches this trigger during live play, it disarms itself, moves the road
 * manager's shared no-regret collider to this object's position and rotation, and swaps two
 * collider containers.
 */
using UnityEngine;

public class NoRegretPlacement : MonoBehaviour
{
	public bool isActive;
	public GameObject firstColliderContainer;
	public GameObject secondColliderContainer;

	void OnTriggerEnter2D (Collider2D other)
	{
		if (isActive && SceneManager.gameState == "Scene" && CharacterManager.isAlive) {
			
			if (other.tag == "Character") {
				
				// Cleared first so later contacts are ignored until isActive is set true again.
				isActive = false;
				Managers.roadManager.noRegretColliderTransform.position = transform.position;
				Managers.roadManager.noRegretColliderTransform.eulerAngles = transform.eulerAngles;

				if (firstColliderContainer != null) {
					firstColliderContainer.SetActive (false);
					secondColliderContainer.SetActive (true);
				}
			}
		}
	}
}
