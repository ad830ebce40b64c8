/*
 * Shows the assigned road sprite at the road manager's overlay alpha when a live, ready character
 * enters this trigger.
 */
using UnityEngine;

public class OverRoad : MonoBehaviour
{
    public SpriteRenderer roadSprite;
    public bool isActive;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(isActive && other.tag == "Character" && SceneManager.gameState == "Scene" && CharacterManager.isAlive && CharacterManager.isReady)
        {
            roadSprite.color = new Color(roadSprite.color.r, roadSprite.color.g, roadSprite.color.b, Managers.roadManager.overRoadAlpha);
            roadSprite.gameObject.SetActive(true);
            // Clearing the flag makes every later entry do nothing.
            isActive = false;
        }
    }
}
