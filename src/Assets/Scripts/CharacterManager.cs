/*
 * Drives the player car during a run and runs the character-skin selection screen. While isAlive
 * and the game state is "Scene", Update counts down protect mode, reads touch steering (spin or
 * tap) into the shared static rotAngle, ramps speed in two stages, then turns and moves the car.
 * Init resets the static run state and must run before Update will move the car, because only Init
 * sets isAlive true; Die clears it again. Protect mode switches the car and the road, obstacle,
 * arena and wrong-way colliders together between trigger and solid. Skin choice and unlocks
 * persist in PlayerPrefs keys ("CurrentCharacter", "CharacterUnlocked"+id, "Gem",
 * "CharVideoCount"+id), and 999 stands for the UFO skin.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CharacterManager : MonoBehaviour {

	/// <summary>
	/// Compared against GameModeManager.gameMode to choose start position, collider setup and
	/// shield timing.
	/// </summary>
	const int NORMAL = 0;
	const int ARENA = 1;
	
	public static bool isAlive = false;
	public static bool isReady = false;

	/// <summary>
	/// Compared against GameModeManager.controlMode: SPIN steers with CheckTouch, anything else
	/// with CheckTapTouch.
	/// </summary>
	const int SPIN = 0;
	const int TAP = 1;

	/// <summary>
	/// Character ids with their own unlock paths: 18 and 19 use the Facebook and Instagram methods,
	/// and 20 to 27 inclusive are video characters whose count texts and warning animators are
	/// indexed by id - MINVIDEOCHAR, so 0 to 7.
	/// </summary>
	const int FACEBOOK = 18;
	const int INSTAGRAM = 19;
	const int MINVIDEOCHAR = 20;
	const int MAXVIDEOCHAR = 27;

	/// <summary>
	/// Loaded from "CurrentCar" in Awake and saved by SetCar.
	/// </summary>
	public static int currentCar = 0;

	/// <summary>
	/// Cleared in Init unless SceneManager.alreadyContinued is set, so a continued run keeps its
	/// count.
	/// </summary>
	public static int lastGemCollected;
	/// <summary>
	/// Read from "CurrentCharacter"; values below 999 index the sprite arrays, and 999 or more
	/// selects the UFO sprites.
	/// </summary>
	public static int currentCharacter;
	/// <summary>
	/// Gem balance, mirrored to PlayerPrefs "Gem" whenever a purchase spends it.
	/// </summary>
	public static int gem;

	[Header("Car, light, shadow sprites ---------------------------")]
	
	public Animator charAnim;
	public SpriteRenderer carImgSprite;
	public SpriteRenderer carShadowSprite;
	public SpriteRenderer carLightSprite;
	public Image steeringWheelImg;
	public Image steeringWheelIcon;
	public Image selectCharBtnCarIcon;

	/// <summary>
	/// World-unit distance the shadow sits below the car, reapplied every frame.
	/// </summary>
	public float shadowOffset;

	public Animator wheelIconAnim;
	
	public Sprite[] carImgSprites;
	public Sprite[] carLightSprites;
	public Sprite[] steeringWheelsSprites;

	public Sprite charUFOSprite;
	public Sprite charUFOLightSprite;

	public Sprite charUFOWheelSprite;

	[Header("Particles ---------------------------")]

	public ParticleSystem dieParticle;
	public ParticleSystem smokeParticle;
	public TrailRenderer trailRenderer;
	public Animator explodeCircleAnim;

	[Header("Speed ---------------------------")]

	public float minSpeed;
	/// <summary>
	/// Speed starts at minSpeed and grows by speedStep1 per second while below maxSpeed1; once
	/// driveTime reaches timeToStartSpeedUp it also grows by speedStep2 per second while below
	/// maxSpeed2. Each cap is checked before adding, so speed can pass a cap by one frame's step.
	/// </summary>
	public float maxSpeed1;
	public float maxSpeed2;
	public float speedStep1;
	public float speedStep2;
	public float timeToStartSpeedUp;

	[Header("Control ---------------------------")]

	public RectTransform wheelRect;
	/// <summary>
	/// angleMultiplier turns degrees dragged on the wheel into rotAngle; maxAngle clamps rotAngle
	/// while the finger is down and maxAngleWhenRelease on the frame the touch ends.
	/// </summary>
	public float angleMultiplier;
	public float rotateLerpSpeed;
	public float maxAngle;
	public float maxAngleWhenRelease;
	public float wheelReturnLerpSpeed;
	public Collider2D carCollider;
	public Rigidbody2D carRigidBody2D;

	/// <summary>
	/// Degrees per second added to or taken from rotAngle while tap steering is held.
	/// </summary>
	public float rotAngleTap;

	/// <summary>
	/// Touch positions relative to wheelPos; the angle between them is how far the wheel was turned
	/// since the last frame.
	/// </summary>
	public static Vector2 lastVector;
	public static Vector2 currentVector;
	public static float currentSpeed;

	public Transform steeringWheelTransform;

	/// <summary>
	/// Car position captured in Awake; normal-mode runs start and respawn here.
	/// </summary>
	public static Vector3 startPos;
	/// <summary>
	/// Wheel centre in screen pixels, computed once in Awake.
	/// </summary>
	public static Vector2 wheelPos;

	/// <summary>
	/// Pending turn in degrees: each frame the car turns by rotAngle * rotateLerpSpeed * deltaTime
	/// and rotAngle then decays toward zero.
	/// </summary>
	public static float rotAngle;

	/// <summary>
	/// Set once the start trigger animation has been hidden, so its "Disappear" fires once per run.
	/// </summary>
	public static bool instructionHide = false;

	public static bool isTouching = false;
	/// <summary>
	/// Touches begun since Init; the first one hides the instruction animation, and in spin mode
	/// the wheel graphic turns only once this is above zero.
	/// </summary>
	public static int firstTouch = 0;

	[Header("Skins ---------------------------")]

	public Animator selectorAnim;
	public RectTransform selectorRect;

	/// <summary>
	/// A lock icon with localScale.x above zero marks its character as locked; its anchoredPosition
	/// is also where the selector moves.
	/// </summary>
	public RectTransform[] lockIconRects;
	public GameObject[] charIcons;
	public Text[] charPriceTexts;
	public Text[] charVideoCountTexts;
	public Text gemText;
	public Text unlockCostText;
	public Text videoRewardText;

	public Animator[] charGameOverAnims;
	public Animator wheelAnim;
	public Animator unlockCharGemAnim;

	/// <summary>
	/// One gem price shared by every character bought with gems.
	/// </summary>
	public int charPrice;

	public RectTransform charUFOLockIconRect;

	public Animator charUFOWarningAnim;

	public Animator[] charVideoWarningAnims;

	[Header("Protect Mode ---------------------------")]

	public float protectTime;
	public float protectTimeArena;
	private float protectModeTimer;
	public ParticleSystem crashParticle;
	public Animator shieldAnim;
	public static bool protectMode = false;
	public static bool protectModeWarning = false;
	/// <summary>
	/// Collisions taken while protected, reset to zero in Init.
	/// </summary>
	public static int collideCount = 0;
	public static bool slowedDown = false;
	/// <summary>
	/// In normal mode the shield timer runs only after this is set by a collision.
	/// </summary>
	public static bool justCollided = false;
	public float protectModeSpeedMultiplier;
	public float protectModeSpeedUpTime;
	private float speedUpTimer;
	public float angleToFixDirection;
	public float fixAngle;
	/// <summary>
	/// Distance the car is pushed back along its facing on each protected collision.
	/// </summary>
	public float stepBackDistance;
	public float hitForce;
	public GameObject wrongWayObj;
	public Collider2D wrongWayLeftCollider;
	public Collider2D wrongWayRightCollider;
	public Collider2D[] arenaColliders;

	public Transform arenaStartPosTransform;
	/// <summary>
	/// Ensures the shield "Blink" trigger fires only once per arena shield.
	/// </summary>
	public static bool setBlink = false;
	
	/// <summary>
	/// Reset to -1 in Init.
	/// </summary>
	public static int watchingVideoCharIndex;
	public static int currentVideoCount;
	
	/// <summary>
	/// Seconds since Init; gates the second speed stage.
	/// </summary>
	private float driveTime;

	void Awake(){
		
		currentCar = PlayerPrefs.GetInt("CurrentCar"); 
		
		// anchoredPosition.y is taken as an offset in a 1920-high layout, and 960 + y over 1920
		// gives the fraction of screen height from the bottom. For example y = -600 on a 1280-high
		// screen gives 360/1920 * 1280 = 240 px up, with x at half the screen width.
		wheelPos = (Screen.width * 0.5f) * Vector2.right + ((960f + wheelRect.anchoredPosition.y)/1920f) * Screen.height * Vector2.up;
		
		startPos = charAnim.transform.position;
		
		unlockCostText.text = "-" + charPrice.ToString ();
		
		// Applies the saved skin, gem count and lock states to the car and selection UI.
		ReadCharacterInfo ();
	}
	
	void Update () {
		
		// eulerAngles.z is in 0..360, so below 180 the wheel eases back to 0 and otherwise toward
		// 360, returning the shorter way; 350 moves toward 360 instead of unwinding through 180.
		if (!isTouching) {
			if(steeringWheelTransform.eulerAngles.z<180){
				steeringWheelTransform.eulerAngles = Vector3.Lerp(steeringWheelTransform.eulerAngles, Vector3.zero, wheelReturnLerpSpeed * Time.deltaTime);
			}else{
				steeringWheelTransform.eulerAngles = Vector3.Lerp(steeringWheelTransform.eulerAngles, Vector3.forward*360, wheelReturnLerpSpeed * Time.deltaTime);
			}
		}
		
		if (SceneManager.gameState == "Scene") {
			
			if(isAlive){
			
				if(protectMode){

					// Normal mode counts the shield only after a hit. In arena mode it counts from
					// the start, blinks at half time and ends at full time; with protectTimeArena
					// 6 it blinks at 3 s and ends at 6 s.
					if(GameModeManager.gameMode == NORMAL){
						if(justCollided){
							protectModeTimer += Time.deltaTime;
							
							if(protectModeTimer >= protectTime){
								
								DisableProtectMode();
							}
						}
					}else{
						protectModeTimer += Time.deltaTime;
							
						if(protectModeTimer >= protectTimeArena){
								
							DisableProtectMode();
						}else if(protectModeTimer >= (0.5f*protectTimeArena)){
							if(setBlink == false){
								setBlink = true;
								shieldAnim.SetTrigger("Blink");
							}
						}
					}
				}

				if(GameModeManager.controlMode == SPIN){
					CheckTouch ();
				}else{
					CheckTapTouch ();
				}

				// Keeps the smoke 0.228 units behind the car along its facing.
				smokeParticle.transform.position = charAnim.transform.position - charAnim.transform.up*0.228f;

				
				if(isReady && !instructionHide){
					Managers.sceneManager.startTriggerAnim.SetTrigger("Disappear");
					
					instructionHide = true;
				}


				// With minSpeed 3, speedStep1 2 and maxSpeed1 5 the car reaches 5 after about one
				// second.
				if(currentSpeed < maxSpeed1){
					currentSpeed += Time.deltaTime * speedStep1;
				}

				driveTime += Time.deltaTime;

				if(driveTime >= timeToStartSpeedUp){
					if(currentSpeed<maxSpeed2){
						currentSpeed += Time.deltaTime * speedStep2;
					}
				}
				
				// Turn first, then decay: with rotAngle 30, rotateLerpSpeed 5 and deltaTime 0.02
				// the car turns 3 degrees and rotAngle eases to 27.
				charAnim.transform.Rotate(0f, 0f, rotAngle * rotateLerpSpeed * Time.deltaTime);
				
				rotAngle = Mathf.Lerp(rotAngle, 0f, rotateLerpSpeed * Time.deltaTime);
				
				// Moves along the car's local up, which is its driving direction.
				charAnim.transform.position +=  currentSpeed * charAnim.transform.up * Time.deltaTime;
				
				carShadowSprite.transform.position = charAnim.transform.position + Vector3.down*shadowOffset;
			}
		}
	}


	public void Init(){
	
		charAnim.transform.eulerAngles = Vector3.up;
		
		steeringWheelTransform.eulerAngles = Vector3.zero;

		if (GameModeManager.gameMode == NORMAL) {
			charAnim.transform.position = startPos;
		} else {
			charAnim.transform.position = arenaStartPosTransform.position;
		}

		// Normal mode uses a trigger collider on a kinematic body; arena mode uses a solid
		// collider on a dynamic body. isReady is cleared for both, and SlowlyAppear sets it again
		// in arena mode.
		if (GameModeManager.gameMode == NORMAL) {
			charAnim.transform.position = startPos;
			carCollider.isTrigger = true;
			carRigidBody2D.isKinematic = true;
			isReady = false;
		} else {
			charAnim.transform.position = arenaStartPosTransform.position;
			carCollider.isTrigger = false;
			carRigidBody2D.isKinematic = false;
			isReady = false;
		}

		isAlive = true;

		isTouching = false;
		protectMode = false;

		collideCount = 0;
		firstTouch = 0;
		currentSpeed = minSpeed;
		driveTime = 0f;

		watchingVideoCharIndex = -1;

		wrongWayLeftCollider.isTrigger = true;
		wrongWayRightCollider.isTrigger = true;

		wrongWayObj.SetActive (false);

		if(!SceneManager.alreadyContinued){
			lastGemCollected = 0;
		}
		
		smokeParticle.gameObject.SetActive(true);
		
		instructionHide = false;
		
		rotAngle = 0;

		// The car and wheel appear 0.068 s after Init.
		StartCoroutine(SlowlyAppear(0.068f));
		
		// Arena runs begin shielded, with the blink flag reset first.
		if(GameModeManager.gameMode == ARENA){
			setBlink = false;
			EnableProtectMode();
		}
	}
	
	/// <summary>
	/// Spin steering measures the angle between the previous and current touch around wheelPos and
	/// takes its sign from the cross product. Going from (100,0) to (0,100), the angle is 90 and
	/// cross.z = 10000 &gt; 0, so +90 (counterclockwise) is added to the wheel and
	/// angle*angleMultiplier to rotAngle.
	/// </summary>
	void CheckTouch(){
		
		if(Input.touchCount>0){
			
			isTouching = true;

			if(Input.touches[0].phase == TouchPhase.Began){
				
				// A new touch only sets the reference vector, so the wheel does not jump from
				// where the previous touch ended.
				lastVector = Input.touches[0].position - wheelPos;
				
				firstTouch++;

				if(firstTouch == 1) {
					Managers.sceneManager.instructionAnim.SetTrigger ("Disappear");
				}
			}else{

				currentVector = Input.touches[0].position - wheelPos;
				
				float angle;
				
				Vector3 cross = Vector3.Cross(lastVector, currentVector);
					
				angle = Vector2.Angle(lastVector, currentVector);
					
				if (cross.z < 0) { 
					angle = -angle;
				}

				if(firstTouch>0){

					steeringWheelTransform.Rotate(0,0,angle);
				}

				if(isReady){

					rotAngle += angle*angleMultiplier;

					if(Input.touches[0].phase == TouchPhase.Ended){
						
						rotAngle = Mathf.Clamp(rotAngle, -maxAngleWhenRelease, maxAngleWhenRelease);
					}else{
						rotAngle = Mathf.Clamp(rotAngle, -maxAngle, maxAngle);
					}
				}

				lastVector = currentVector;

				if(Input.touches[0].phase == TouchPhase.Ended){
					isTouching = false;
					// Rewrites z as (z + 360) % 360, keeping the wheel angle in 0..360 for the
					// return logic in Update.
					steeringWheelTransform.eulerAngles += (-steeringWheelTransform.eulerAngles.z + (steeringWheelTransform.eulerAngles.z + 360) % 360)*Vector3.forward;
				}
			}
		}
	}
	
	/// <summary>
	/// Tap steering turns clockwise (rotAngle decreases) while the touch is on the right half of
	/// the screen and counterclockwise on the left; with rotAngleTap 200 and deltaTime 0.02 that is
	/// 4 degrees per frame, clamped as in spin mode.
	/// </summary>
	void CheckTapTouch(){
		
		if(Input.touchCount>0){
			
			isTouching = true;

			if(Input.touches[0].phase == TouchPhase.Began){
				
				firstTouch++;

				if(firstTouch == 1) {
					Managers.sceneManager.instructionAnim.SetTrigger ("Disappear");
				}
			}

			if(isReady){

				if(Input.touches[0].position.x>Screen.width*0.5f){
				
					rotAngle -= Time.deltaTime * rotAngleTap;

					if(Input.touches[0].phase == TouchPhase.Ended){
						
						rotAngle = Mathf.Clamp(rotAngle, -maxAngleWhenRelease, maxAngleWhenRelease);
					}else{
						rotAngle = Mathf.Clamp(rotAngle, -maxAngle, maxAngle);
					}

				}else{
					rotAngle += Time.deltaTime * rotAngleTap;

					if(Input.touches[0].phase == TouchPhase.Ended){
						
						rotAngle = Mathf.Clamp(rotAngle, -maxAngleWhenRelease, maxAngleWhenRelease);
					}else{
						rotAngle = Mathf.Clamp(rotAngle, -maxAngle, maxAngle);
					}
				}
			}

			if(Input.touches[0].phase == TouchPhase.Ended){
				isTouching = false;
			}
		}
	}
	
	/// <summary>
	/// In normal mode the collider is enabled right away. In arena mode it waits for the end of the
	/// frame, then sets isReady and enables both the car and arena colliders.
	/// </summary>
	IEnumerator SlowlyAppear(float delay){
		yield return new WaitForSeconds (delay);
		
		charAnim.SetTrigger("Appear");
		wheelAnim.SetTrigger ("Appear");


		if (GameModeManager.gameMode == NORMAL) {
			carCollider.enabled = true;
		} else {
			yield return new WaitForEndOfFrame ();
			isReady = true;
			carCollider.enabled = true;
			Managers.arena.arenaCollider.enabled = true;
		}

	}
	
	/// <summary>
	/// Applies one sprite index to the car, shadow, light, button icon and wheel, and saves it as
	/// "CurrentCar".
	/// </summary>
	void SetCar(int car){
		
		carImgSprite.sprite = carImgSprites[car];
		carLightSprite.sprite = carLightSprites[car];
		carShadowSprite.sprite = carImgSprites[car];
		selectCharBtnCarIcon.sprite = carImgSprites[car];
		
		steeringWheelImg.sprite = steeringWheelsSprites[car];
		steeringWheelIcon.sprite = steeringWheelsSprites[car];
		
		PlayerPrefs.SetInt ("CurrentCar", car);
	}
	
	/// <summary>
	/// The collider is disabled immediately, but the car moves back to its start point only 0.286 s
	/// later.
	/// </summary>
	IEnumerator GoToStartPosDelay(){
		
		carCollider.enabled = false;
		
		yield return new WaitForSeconds(0.286f);
		
		if (GameModeManager.gameMode == NORMAL) {
			charAnim.transform.position = startPos;
		} else {
			charAnim.transform.position = arenaStartPosTransform.position;
		}
	}
	
	public void Die(){

		charAnim.SetTrigger ("Disappear");
		
		StartCoroutine(GoToStartPosDelay());
		
		smokeParticle.transform.position = Vector3.down*86;
		trailRenderer.gameObject.SetActive(false);
		
		crashParticle.transform.position = Vector3.down*98;
		crashParticle.Stop ();
		
		// The explosion and death effects read the crash position here, before GoToStartPosDelay
		// moves the car.
		explodeCircleAnim.transform.position = charAnim.transform.position;
		explodeCircleAnim.SetTrigger ("Explode");

		wheelAnim.SetTrigger ("Disappear");
		shieldAnim.SetTrigger ("Disappear");

		Managers.roadManager.VanishAllGemsAndShields ();
		
		Managers.soundManager.PlayCrashSound ();
		Managers.soundManager.StopEngineSound ();
		Managers.roadManager.PlayCircleFX (charAnim.transform.position);
		
		dieParticle.transform.position = charAnim.transform.position;
		dieParticle.Play ();

		crashParticle.Stop ();
		
		isAlive = false;
		
		// On a death before the instructions were hidden, both prompts are dismissed here.
		if(instructionHide == false){
			Managers.sceneManager.instructionAnim.SetTrigger("Disappear");
			Managers.sceneManager.startTriggerAnim.SetTrigger("Disappear");
		}

		Managers.cameraManager.Shake ();
	}
	
	void ReadCharacterInfo(){
	
		for (int i = 0; i<charPriceTexts.Length; i++) {
			charPriceTexts[i].text = charPrice.ToString ();
		}

		gem = PlayerPrefs.GetInt ("Gem", 0);
		gemText.text = gem.ToString ();

		Managers.sceneManager.gemText.text = gemText.text;
		Managers.missionManager.gemText.text = gemText.text;

		currentCharacter = PlayerPrefs.GetInt("CurrentCharacter");
		
		// The same six sprites are set on every skin change, so car, shadow, light, button and
		// wheel always match.
		if(currentCharacter < 999){
			carImgSprite.sprite = carImgSprites[currentCharacter];
			carShadowSprite.sprite = carImgSprites[currentCharacter];
			carLightSprite.sprite = carLightSprites[currentCharacter];
			selectCharBtnCarIcon.sprite = carImgSprites[currentCharacter];
			steeringWheelImg.sprite = steeringWheelsSprites[currentCharacter];
			steeringWheelIcon.sprite = steeringWheelsSprites[currentCharacter];
			
			selectorRect.anchoredPosition = lockIconRects[currentCharacter].anchoredPosition;
		}else{
			carImgSprite.sprite = charUFOSprite;
			carShadowSprite.sprite = charUFOSprite;
			carLightSprite.sprite = charUFOLightSprite;
			selectCharBtnCarIcon.sprite = charUFOSprite;
			steeringWheelImg.sprite = charUFOWheelSprite;
			steeringWheelIcon.sprite = charUFOWheelSprite;
			
			selectorRect.anchoredPosition = charUFOLockIconRect.anchoredPosition;
		}
		
		selectorAnim.SetTrigger ("Select");
		
		// Starts at 1, so character 0's icon and lock are left as set in the scene. A character is
		// unlocked only when "CharacterUnlocked"+i equals 1.
		for (int i = 1; i < charIcons.Length; i++) {
			if(PlayerPrefs.GetInt("CharacterUnlocked"+i) == 1){
				charIcons[i].transform.localScale = Vector3.one;
				
				lockIconRects[i].transform.localScale = Vector3.zero;
			}else{
				charIcons[i].transform.localScale = Vector3.zero;
				
				lockIconRects[i].transform.localScale = Vector3.one;
				
				// A video character's remaining count is kept in "CharVideoCount"+i; a missing or
				// zero value is reset to 4. For id 22 the text goes to slot 2.
				if(i>=MINVIDEOCHAR && i<= MAXVIDEOCHAR){
					if(PlayerPrefs.GetInt("CharVideoCount"+i)>0){
						charVideoCountTexts[i-MINVIDEOCHAR].text = "x"+PlayerPrefs.GetInt("CharVideoCount"+i).ToString();
					}else{
						PlayerPrefs.SetInt ("CharVideoCount"+i, 4);
						charVideoCountTexts[i-MINVIDEOCHAR].text = "x"+"4";
					}
				}
			}
		}
		
		// The UFO lock icon is shown unless "SpecialCharUnlocked" is 1.
		if(PlayerPrefs.GetInt("SpecialCharUnlocked") == 1){
			charUFOLockIconRect.transform.localScale = Vector3.zero;
		}
	}

	/// <summary>
	/// Makes the car and every road, obstacle, arena and wrong-way collider solid, so hits raise
	/// OnCollisionEnter2D instead of trigger events. It also resets the timer and collision flags;
	/// each entry in RoadManager.allObstacles needs a Collider2D.
	/// </summary>
	public void EnableProtectMode(){

		protectMode = true;
		protectModeWarning = false;
		slowedDown = false;
		justCollided = false;
		protectModeTimer = 0f;

		carCollider.isTrigger = false;
		carRigidBody2D.isKinematic = false;

		shieldAnim.SetTrigger ("Appear");

		for (int i = 0; i<RoadManager.allRoads.Count; i++) {
			for(int j = 0; j<RoadManager.allRoads[i].allColliders.Length; j++){
				RoadManager.allRoads[i].allColliders[j].isTrigger = false;
			}
		}
		
		for (int i = 0; i<RoadManager.allObstacles.Count; i++) {
			RoadManager.allObstacles[i].GetComponent<Collider2D>().isTrigger = false;
		}

		for (int i = 0; i<arenaColliders.Length; i++) {
			arenaColliders[i].isTrigger = false;
		}

		wrongWayLeftCollider.isTrigger = false;
		wrongWayRightCollider.isTrigger = false;
	}

	/// <summary>
	/// Reverses EnableProtectMode, turning the same colliders back into triggers and the car body
	/// kinematic.
	/// </summary>
	public void DisableProtectMode(){

		protectMode = false;
		carCollider.isTrigger = true;
		carRigidBody2D.isKinematic = true;

		shieldAnim.SetTrigger ("Disappear");

		protectModeWarning = false;

		for (int i = 0; i<RoadManager.allRoads.Count; i++) {
			for(int j = 0; j<RoadManager.allRoads[i].allColliders.Length; j++){
				RoadManager.allRoads[i].allColliders[j].isTrigger = true;
			}
		}
		
		for (int i = 0; i<RoadManager.allObstacles.Count; i++) {
			RoadManager.allObstacles[i].GetComponent<Collider2D>().isTrigger = true;
		}

		for (int i = 0; i<arenaColliders.Length; i++) {
			arenaColliders[i].isTrigger = true;
		}

		wrongWayLeftCollider.isTrigger = true;
		wrongWayRightCollider.isTrigger = true;
	}

	/// <summary>
	/// Solid contacts happen only while protect mode is on. Each one sets justCollided, which
	/// starts the normal-mode shield timer, counts the hit and pushes the car back.
	/// </summary>
	void OnCollisionEnter2D(Collision2D collision){

		if(protectMode && isAlive){

			justCollided = true;
			collideCount++;

			crashParticle.transform.position = charAnim.transform.position;
			crashParticle.Play ();

			charAnim.transform.position -= charAnim.transform.up * stepBackDistance;

			Managers.soundManager.PlayCrashSound ();
		}
	}

	/// <summary>
	/// Ids outside 20..27 are bought with gems; with 150 gems and charPrice 100, 50 is saved and
	/// the character is unlocked and selected. If gems are short, or the id is a video character,
	/// only a warning plays.
	/// </summary>
	public void UnlockCharacter(int charID){
		
		if(charID < MINVIDEOCHAR || charID > MAXVIDEOCHAR){

			if (gem >= charPrice) {
				gem -= charPrice;
				gemText.text = gem.ToString ();

				Managers.sceneManager.gemText.text = gemText.text;
				Managers.missionManager.gemText.text = gemText.text;

				PlayerPrefs.SetInt ("Gem", gem);
					
				PlayerPrefs.SetInt ("CharacterUnlocked" + charID, 1);
				PlayerPrefs.SetInt ("CurrentCharacter", charID);
					
				unlockCharGemAnim.SetTrigger ("Appear");
					
				lockIconRects [charID].transform.localScale = Vector3.zero;
				charIcons [charID].transform.localScale = Vector3.one;
					
				selectorRect.anchoredPosition = lockIconRects [charID].anchoredPosition;
					
				selectorAnim.SetTrigger ("Select");

				carImgSprite.sprite = carImgSprites [charID];
				carShadowSprite.sprite = carImgSprites [charID];
				carLightSprite.sprite = carLightSprites [charID];
				selectCharBtnCarIcon.sprite = carImgSprites [charID];
				steeringWheelImg.sprite = steeringWheelsSprites [charID];
				steeringWheelIcon.sprite = steeringWheelsSprites [charID];
					
				wheelIconAnim.SetTrigger ("Select");
					
				Managers.soundManager.PlayUnlockSound ();

			} else {
				Managers.soundManager.PlayWrongClickSound ();
					
				Managers.sceneManager.charSelectRewardBtnAnim.SetTrigger ("Notification");
			}

		}else{
			Managers.soundManager.PlayWrongClickSound ();
			charVideoWarningAnims[charID-MINVIDEOCHAR].SetTrigger("Warning");
		}
	}

	/// <summary>
	/// Unlocks and selects without any gem check or change to the saved video count.
	/// </summary>
	public void UnlockVideoChar(int charID){
	
		PlayerPrefs.SetInt ("CharacterUnlocked" + charID, 1);
		PlayerPrefs.SetInt ("CurrentCharacter", charID);
		
		lockIconRects[charID].transform.localScale = Vector3.zero;
		charIcons [charID].transform.localScale = Vector3.one;
		
		selectorRect.anchoredPosition = lockIconRects[charID].anchoredPosition;
		
		selectorAnim.SetTrigger ("Select");
		
		carImgSprite.sprite = carImgSprites[charID];
		carShadowSprite.sprite = carImgSprites[charID];
		carLightSprite.sprite = carLightSprites[charID];
		selectCharBtnCarIcon.sprite = carImgSprites[charID];
		steeringWheelImg.sprite = steeringWheelsSprites[charID];
		steeringWheelIcon.sprite = steeringWheelsSprites[charID];
		
		wheelIconAnim.SetTrigger ("Select");

		Managers.soundManager.PlayUnlockSound ();

	}
	
	/// <summary>
	/// A visible lock icon sends the click to UnlockCharacter; otherwise the character is selected
	/// and saved.
	/// </summary>
	void SelectCharacter(int charID){
		
		if(lockIconRects[charID].transform.localScale.x>0){
			UnlockCharacter(charID);
		}else{
			
			Managers.soundManager.PlayCharSelectSound ();
			
			PlayerPrefs.SetInt("CurrentCharacter", charID);
			
			selectorRect.anchoredPosition = lockIconRects[charID].anchoredPosition;
			
			selectorAnim.SetTrigger ("Select");
			
			carImgSprite.sprite = carImgSprites[charID];
			carShadowSprite.sprite = carImgSprites[charID];
			carLightSprite.sprite = carLightSprites[charID];
			selectCharBtnCarIcon.sprite = carImgSprites[charID];
			steeringWheelImg.sprite = steeringWheelsSprites[charID];
			steeringWheelIcon.sprite = steeringWheelsSprites[charID];

			wheelIconAnim.SetTrigger ("Select");
		}
	}

	public void UnlockCharacterFacebook(){
		
		PlayerPrefs.SetInt ("CharacterUnlocked" + FACEBOOK, 1);
		PlayerPrefs.SetInt ("CurrentCharacter", FACEBOOK);
		
		lockIconRects[FACEBOOK].transform.localScale = Vector3.zero;
		charIcons [FACEBOOK].transform.localScale = Vector3.one;
		
		selectorRect.anchoredPosition = lockIconRects[FACEBOOK].anchoredPosition;
		
		selectorAnim.SetTrigger ("Select");
		
		carImgSprite.sprite = carImgSprites[FACEBOOK];
		carShadowSprite.sprite = carImgSprites[FACEBOOK];
		carLightSprite.sprite = carLightSprites[FACEBOOK];
		selectCharBtnCarIcon.sprite = carImgSprites[FACEBOOK];
		steeringWheelImg.sprite = steeringWheelsSprites[FACEBOOK];
		steeringWheelIcon.sprite = steeringWheelsSprites[FACEBOOK];

		Managers.soundManager.PlayUnlockSound ();

	}
	
	/// <summary>
	/// While locked, the click calls SceneManager.FollowFacebook; UnlockCharacterFacebook is the
	/// path that unlocks it.
	/// </summary>
	public void SelectCharacterFacebook(){

		if(lockIconRects[FACEBOOK].transform.localScale.x>0){
			Managers.sceneManager.FollowFacebook ();
		}else{
			
			Managers.soundManager.PlayCharSelectSound ();

			wheelIconAnim.SetTrigger ("Select");
			
			PlayerPrefs.SetInt("CurrentCharacter", FACEBOOK);
			
			selectorRect.anchoredPosition = lockIconRects[FACEBOOK].anchoredPosition;
			
			selectorAnim.SetTrigger ("Select");
			
			carImgSprite.sprite = carImgSprites[FACEBOOK];
			carShadowSprite.sprite = carImgSprites[FACEBOOK];
			carLightSprite.sprite = carLightSprites[FACEBOOK];
			selectCharBtnCarIcon.sprite = carImgSprites[FACEBOOK];
			steeringWheelImg.sprite = steeringWheelsSprites[FACEBOOK];
			steeringWheelIcon.sprite = steeringWheelsSprites[FACEBOOK];

		}
	}
	
	public void UnlockCharacterInstagram(){
		
		PlayerPrefs.SetInt ("CharacterUnlocked" + INSTAGRAM, 1);
		PlayerPrefs.SetInt ("CurrentCharacter", INSTAGRAM);
		
		lockIconRects[INSTAGRAM].transform.localScale = Vector3.zero;
		charIcons [INSTAGRAM].transform.localScale = Vector3.one;
		
		selectorRect.anchoredPosition = lockIconRects[INSTAGRAM].anchoredPosition;
		
		selectorAnim.SetTrigger ("Select");
		
		carImgSprite.sprite = carImgSprites[INSTAGRAM];
		carShadowSprite.sprite = carImgSprites[INSTAGRAM];
		carLightSprite.sprite = carLightSprites[INSTAGRAM];
		selectCharBtnCarIcon.sprite = carImgSprites[INSTAGRAM];
		steeringWheelImg.sprite = steeringWheelsSprites[INSTAGRAM];
		steeringWheelIcon.sprite = steeringWheelsSprites[INSTAGRAM];
		
		Managers.soundManager.PlayUnlockSound ();

	}
	
	public void SelectCharacterInstagram(){
		
		if(lockIconRects[INSTAGRAM].transform.localScale.x>0){
			Managers.sceneManager.FollowInstagram ();
		}else{
			Managers.soundManager.PlayCharSelectSound ();

			wheelIconAnim.SetTrigger ("Select");
			
			PlayerPrefs.SetInt("CurrentCharacter", INSTAGRAM);
			
			selectorRect.anchoredPosition = lockIconRects[INSTAGRAM].anchoredPosition;
			
			selectorAnim.SetTrigger ("Select");
			
			carImgSprite.sprite = carImgSprites[INSTAGRAM];
			carShadowSprite.sprite = carImgSprites[INSTAGRAM];
			carLightSprite.sprite = carLightSprites[INSTAGRAM];
			selectCharBtnCarIcon.sprite = carImgSprites[INSTAGRAM];
			steeringWheelImg.sprite = steeringWheelsSprites[INSTAGRAM];
			steeringWheelIcon.sprite = steeringWheelsSprites[INSTAGRAM];
		}
	}


	/// <summary>
	/// Saves 999 as the current character, which ReadCharacterInfo maps to the UFO sprites.
	/// </summary>
	public void UnlockSpecialCharacter(){
		
		PlayerPrefs.SetInt ("SpecialCharUnlocked", 1);
		PlayerPrefs.SetInt ("CurrentCharacter", 999);
		
		charUFOLockIconRect.transform.localScale = Vector3.zero;
		
		carImgSprite.sprite = charUFOSprite;
		carShadowSprite.sprite = charUFOSprite;
		carLightSprite.sprite = charUFOLightSprite;
		selectCharBtnCarIcon.sprite = charUFOSprite;
		steeringWheelImg.sprite = charUFOWheelSprite;
		steeringWheelIcon.sprite = charUFOWheelSprite;
		
		wheelIconAnim.SetTrigger ("Select");

		selectorRect.anchoredPosition = charUFOLockIconRect.anchoredPosition;
		
		selectorAnim.SetTrigger ("Select");

		Managers.soundManager.PlayUnlockSound ();
	}

	public void SelectSpecialCharacter(){
		
		// The UFO counts as locked only while its lock icon scale is above 0.1.
		if(charUFOLockIconRect.transform.localScale.x>0.1f){
			
			Managers.soundManager.PlayWrongClickSound ();
			
			charUFOWarningAnim.SetTrigger("Blink");
			
		}else{
			
			Managers.soundManager.PlayCharSelectSound ();
			
			PlayerPrefs.SetInt("CurrentCharacter", 999);
			
			steeringWheelImg.sprite = charUFOWheelSprite;
			steeringWheelIcon.sprite = charUFOWheelSprite;
			
			wheelIconAnim.SetTrigger ("Select");
			
			carImgSprite.sprite = charUFOSprite;
			carShadowSprite.sprite = charUFOSprite;
			carLightSprite.sprite = charUFOLightSprite;
			selectCharBtnCarIcon.sprite = charUFOSprite;
			
			selectorRect.anchoredPosition = charUFOLockIconRect.anchoredPosition;
			
			selectorAnim.SetTrigger ("Select");
		}
	}
	
	/// <summary>
	/// Button entry points for the regular and video characters; ids 18, 19 and the UFO use their
	/// own select methods.
	/// </summary>
	public void SelectCharacter00 () {
		SelectCharacter (0);
	}
	
	public void SelectCharacter01 () {
		SelectCharacter (1);
	}
	
	public void SelectCharacter02 () {
		SelectCharacter (2);
	}
	
	public void SelectCharacter03 () {
		SelectCharacter (3);
	}
	
	public void SelectCharacter04 () {
		SelectCharacter (4);
	}
	
	public void SelectCharacter05 () {
		SelectCharacter (5);
	}
	
	public void SelectCharacter06 () {
		SelectCharacter (6);
	}
	
	public void SelectCharacter07 () {
		SelectCharacter (7);
	}
	
	public void SelectCharacter08 () {
		SelectCharacter (8);
	}
	
	public void SelectCharacter09 () {
		SelectCharacter (9);
	}
	
	public void SelectCharacter10 () {
		SelectCharacter (10);
	}
	
	public void SelectCharacter11 () {
		SelectCharacter (11);
	}
	
	public void SelectCharacter12 () {
		SelectCharacter (12);
	}
	
	public void SelectCharacter13 () {
		SelectCharacter (13);
	}
	
	public void SelectCharacter14 () {
		SelectCharacter (14);
	}
	
	public void SelectCharacter15 () {
		SelectCharacter (15);
	}
	
	public void SelectCharacter16 () {
		SelectCharacter (16);
	}
	
	public void SelectCharacter17 () {
		SelectCharacter (17);
	}
	
	public void SelectCharacter20 () {
		SelectCharacter (20);
	}
	
	public void SelectCharacter21 () {
		SelectCharacter (21);
	}
	
	public void SelectCharacter22 () {
		SelectCharacter (22);
	}
	
	public void SelectCharacter23 () {
		SelectCharacter (23);
	}
	
	public void SelectCharacter24 () {
		SelectCharacter (24);
	}
	
	public void SelectCharacter25 () {
		SelectCharacter (25);
	}
	
	public void SelectCharacter26 () {
		SelectCharacter (26);
	}
	
	public void SelectCharacter27 () {
		SelectCharacter (27);
	}
}
