/*
 * Kills the character when a Character-tagged collider touches this trigger during play, then
 * offers a continue or loads game over. A continue is offered only when the score reaches 30% of
 * the current mode's stored best, no continue was used yet and a rewarded ad is available.
 */
using UnityEngine;

public class RoadCollider : MonoBehaviour
{
    /// <summary>
    /// Only NORMAL is compared, so any other gameMode value takes the HiScore2 branch.
    /// </summary>
    const int NORMAL = 0;
    const int ARENA = 1;

    public SpriteRenderer spriteRenderer;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(SceneManager.gameState == "Scene" && CharacterManager.isAlive && other.tag == "Character")
        {
            Managers.characterManager.Die();
            if(GameModeManager.gameMode == NORMAL)
            {
                // A stored HiScore of 200 gives a threshold of 60. With no stored key GetInt
                // returns 0, so any non-negative score qualifies.
                if(SceneManager.score >= PlayerPrefs.GetInt("HiScore")*0.3f && !SceneManager.alreadyContinued
                    && Managers.adsManager.HasIncentivizedAds())
                {
                    Managers.sceneManager.ShowContinuePopup();
                }
                else
                {
                    Managers.sceneManager.LoadGameOver();
                }
            }
            else
            {
                if(SceneManager.score >= PlayerPrefs.GetInt("HiScore2")*0.3f && !SceneManager.alreadyContinued
                    && Managers.adsManager.HasIncentivizedAds())
                {
                    Managers.sceneManager.ShowContinuePopup();
                }
                else
                {
                    Managers.sceneManager.LoadGameOver();
                }
            }
        }
    }

    /// <summary>
    /// Repeats the enter checks each physics step while overlapping, so a character already inside
    /// when play becomes live is still caught.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        if(SceneManager.gameState == "Scene" && CharacterManager.isAlive && other.tag == "Character")
        {
            Managers.characterManager.Die();
            if(GameModeManager.gameMode == NORMAL)
            {
                if(SceneManager.score >= PlayerPrefs.GetInt("HiScore")*0.3f && !SceneManager.alreadyContinued
                    && Managers.adsManager.HasIncentivizedAds())
                {
                    Managers.sceneManager.ShowContinuePopup();
                }
                else
                {
                    Managers.sceneManager.LoadGameOver();
                }
            }
            else
            {
                if(SceneManager.score >= PlayerPrefs.GetInt("HiScore2")*0.3f && !SceneManager.alreadyContinued
                    && Managers.adsManager.HasIncentivizedAds())
                {
                    Managers.sceneManager.ShowContinuePopup();
                }
                else
                {
                    Managers.sceneManager.LoadGameOver();
                }
            }
        }
    }
}
