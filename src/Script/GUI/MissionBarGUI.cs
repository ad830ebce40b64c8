/*
 * Holds the Inspector-assigned layout transforms, images, button and text labels for a single
 * mission bar, exposing them as public fields for other scripts to fill in and position.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionBarGUI : MonoBehaviour {
	public RectTransform missionBarRectTransform;
	public RectTransform claimBtnRectTransform;
	public RectTransform claimBtnTextRectTransform;
	public RectTransform missionTextRectTransform;
	public RectTransform progressTextRectTransform;
	public RectTransform gemIconRectTransform;
	public RectTransform checkedIconRectTransform;
	public RectTransform skippedTextRectTransform;
	public Image barImg;
	public Image numberBGCircle;
	public Button btnClaim;
	public Text missionText;
	public Text progressText;
	public Text gemIconText;
	public Text numberText;
	public Text claimBtnText;
}
