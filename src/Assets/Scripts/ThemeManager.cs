/*
 * Picks a colour theme and applies it: the road colour to every road in use, including the second
 * sprite of size 1 turns, and the background colour to the camera and every obstacle.
 */
using UnityEngine;

public class ThemeManager : MonoBehaviour {

	public Color[] roadColors;
	public Color[] bgColors;

	public static int currentTheme;

	public void Init(){
		if(!SceneManager.alreadyContinued){
			// Range with ints excludes the top, so three colours give 0, 1 or 2; a continued run
			// keeps the theme it had.
			currentTheme = Random.Range(0, roadColors.Length);
		}

		// bgColors must be at least as long as roadColors, since the same index reads both.
		Camera.main.backgroundColor = bgColors[currentTheme];

		// RoadManager.Init places the first pieces before this runs.
		for(int i = 0; i < RoadManager.usingRoads.Count; i++){
			Road road = RoadManager.usingRoads[i];
			road.roadSpriteRenderer.color = roadColors[currentTheme];
			if(road.roadID >= 12 && road.roadID <= 19){
				for(int j = 0; j < road.roadSpriteRenderers2.Length; j++){
					road.roadSpriteRenderers2[j].color = roadColors[currentTheme];
				}
			}
		}

		for(int i = 0; i < RoadManager.obstacleRoadColliders.Count; i++){
			// Obstacles take the background colour, not the road colour.
			RoadManager.obstacleRoadColliders[i].spriteRenderer.color = bgColors[currentTheme];
		}
	}
}
