/*
 * Holds the game mode and control mode as statics that other scripts read. Awake loads both from
 * PlayerPrefs and sets the two toggles to match; SetMode and SetControlMode read the toggles back
 * and save.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameModeManager : MonoBehaviour {

	const int NORMAL = 0;
	const int ARENA = 1;

	const int SPIN = 0;
	const int TAP = 1;

	public static int gameMode;
	public static int controlMode;

	// The two switches on the game over: arena on/off, tap control on/off.
	public Toggle arenaToggle;
	public Toggle tapToggle;

	void Awake(){
		// GetInt gives 0 for an unset key, so a first launch is normal mode with spin control.
		gameMode = PlayerPrefs.GetInt("GameMode");
		controlMode = PlayerPrefs.GetInt("ControlMode");

		arenaToggle.isOn = gameMode == ARENA;
		tapToggle.isOn = controlMode == TAP;
	}

	/// <summary>
	/// Reads isOn, so it has to be called after the toggle has changed.
	/// </summary>
	public void SetMode(){
		gameMode = arenaToggle.isOn ? ARENA : NORMAL;
		PlayerPrefs.SetInt("GameMode", gameMode);
	}

	public void SetControlMode(){
		controlMode = tapToggle.isOn ? TAP : SPIN;
		PlayerPrefs.SetInt("ControlMode", controlMode);
	}
}
