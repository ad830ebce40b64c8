/*
 * Kills the character when it touches this trigger during play and shows the wrong-way marker,
 * then either offers a continue or loads game over.
 */
using UnityEngine;

public class NoRegretCollider : MonoBehaviour
{

	void OnTriggerEnter2D (Collider2D other)
	{
		if (SceneManager.gameState == "Scene" && CharacterManager.isAlive) {
			if (other.tag == "Character") {
				Managers.characterManager.wrongWayObj.SetActive (true);
				Managers.characterManager.Die ();
				Managers.characterManager.shieldAnim.SetTrigger ("Disappear");
				// A continue is offered only when the score reaches 30% of the saved high score,
				// no continue has been used yet, and a rewarded ad is available. A high score of
				// 200 needs 60.
				if (SceneManager.score >= PlayerPrefs.GetInt ("HiScore") * 0.3f && !SceneManager.alreadyContinued && Managers.adsManager.HasIncentivizedAds ()) {
					Managers.sceneManager.ShowContinuePopup ();
				} else {
					Managers.sceneManager.LoadGameOver ();
				}
			}

		}
	}

	/// <summary>
	/// Repeats the entry handling, so contact that lasts while these conditions hold is caught too.
	/// </summary>
	void OnTriggerStay2D (Collider2D other)
	{
		if (SceneManager.gameState == "Scene" && CharacterManager.isAlive) {
			if (other.tag == "Character") {
				Managers.characterManager.wrongWayObj.SetActive (true);
				Managers.characterManager.Die ();
				Managers.characterManager.shieldAnim.SetTrigger ("Disappear");
				if (SceneManager.score >= PlayerPrefs.GetInt ("HiScore") * 0.3f && !SceneManager.alreadyContinued && Managers.adsManager.HasIncentivizedAds ()) {
					Managers.sceneManager.ShowContinuePopup ();
				} else {
					Managers.sceneManager.LoadGameOver ();
				}
			}

		}
	}
}
