/*
 * Runs the player's touch HUD and chase camera. A lower-left virtual joystick steers the camera, a
 * lower-right zone fires, and on-screen buttons select weapons or trigger the shield and EMP
 * ultimates. TouchHelper events are flipped into GUI coordinates by SwapY and tested against rects
 * that OnGUI records during repaint passes, so hit areas follow the drawn layout. Update
 * recomputes the joystick geometry and eases the weapon icon scales. LateUpdate picks a lock-on
 * target in a central square, blends joystick look with auto-aim, places the camera behind
 * `target` with a collision raycast, and applies shake.
 */
using System;
using UnityEngine;
using System.Linq;

public class Controls : MonoBehaviour
{
	/// <summary>
	/// Pixel gap between the joystick pad and the left and bottom screen edges.
	/// </summary>
	private int analogBorder = 2;
	private int analogPointSize = 64;
	/// <summary>
	/// Recomputed every Update as 40% of screen height, e.g. 288 px on a 720 px tall screen.
	/// </summary>
	private int analogSize;
	private Texture2D analogTexture;
	private Texture2D analogPointTexture;
	/// <summary>
	/// Joystick deflection in GUI orientation (Y grows downward), clamped to the unit circle; zero
	/// when no finger steers.
	/// </summary>
	private Vector2 analogPosition;
	private Rect analogRect;
	private Vector2 analogCenter;

	private bool analogUsed;
	/// <summary>
	/// Id of the finger that started on the pad; only that finger's drag and release affect the
	/// joystick.
	/// </summary>
	private int analogFinger;
	private Vector3 cameraDesiredRotation;

    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one exposed.
    /// </summary>
    public static Controls instance;
    public GameObject target;
    public float distance = 30.0f;

    public Transform LookTarget;
	private Texture2D crossHairTexture;
	private GameObject buttonFire;

	/// <summary>
	/// Multiplier on joystick turn speed; Awake sets it to 1.5, replacing any serialized value.
	/// </summary>
	public float sensitivity;
	private Camera cameraGUI;
	/// <summary>
	/// Realtime reference point for Shake; the shake strength is 1 minus the seconds elapsed since
	/// this value.
	/// </summary>
	private float shakeTime;
	private GUISkin skin;
	private Texture2D cdTexture;
	private Texture2D shieldUlt;
	private Texture2D empUlt;

	/// <summary>
	/// Screen rects of the weapon buttons, index-matched to PlayerShip.Weapons and filled during
	/// OnGUI repaints.
	/// </summary>
	private Rect[] weaponButtons;
	private Rect shieldButtonRect;
	private Rect empButtonRect;
    private Texture2D classWeaponSame;
    private Texture2D classWeaponLow;
    private Texture2D classWeaponHight;
    private Texture2D helpLeft;
    private Texture2D helpRight;

    public Ship currentTarget;
    private Rect lockRect;
    /// <summary>
    /// Weight from 0 to 1 that blends the joystick-driven rotation toward the auto-aim rotation.
    /// </summary>
    private float balance = 0;
    /// <summary>
    /// Rotation the camera eases toward; joystick input accumulates here, and auto-aim overwrites
    /// it.
    /// </summary>
    private Quaternion desiredRotation;
    private Vector3 trueCameraPos;
    private bool blinkUlt;
    /// <summary>
    /// Each help overlay is hidden for good once the player first touches its control.
    /// </summary>
    private bool disableAnalogHelp = false;
    private bool disableFireHelp = false;
    

    void Awake()
    {
        instance = this;
        skin = Resources.Load("skin", typeof(GUISkin)) as GUISkin;
        analogTexture = Resources.Load("Textures/GUI/game/touch_circle") as Texture2D;
        analogPointTexture = Resources.Load("Textures/GUI/game/JoystickThumb") as Texture2D;
        cdTexture = Resources.Load("Textures/GUI/game/guns_cd") as Texture2D;
		shieldUlt = Resources.Load("Textures/GUI/uber_shields") as Texture2D;
		empUlt = Resources.Load("Textures/GUI/uber_bomb") as Texture2D;
        crossHairTexture = Resources.Load("Textures/GUI/game/sight_gun") as Texture2D;
        classWeaponLow = Resources.Load("Textures/GUI/game/gun_class_1", typeof(Texture2D)) as Texture2D;
        classWeaponSame = Resources.Load("Textures/GUI/game/gun_class_2", typeof(Texture2D)) as Texture2D;
        classWeaponHight = Resources.Load("Textures/GUI/game/gun_class_3", typeof(Texture2D)) as Texture2D;
		helpLeft = Resources.Load("Textures/GUI/help_left", typeof(Texture2D)) as Texture2D;
		helpRight = Resources.Load("Textures/GUI/help_right", typeof(Texture2D)) as Texture2D;
        // With a baseline far in the past, the computed shake is negative, so no shake happens
        // until Shake is called.
        shakeTime = -1000;
		buttonFire = GameObject.Find("fire_active");

        // The enabled flag of this camera doubles as the HUD on/off switch read by IsGuiEnabled
        // and set by GUIEnabled.
        cameraGUI = GameObject.Find("CameraGUI").camera;
        sensitivity = 1.5f;
    }

    void Start()
    {
        TouchHelper.Instance.OnDragEvent += HandleTouchHelperInstanceOnDrag;
        TouchHelper.Instance.OnTouchDownEvent += HandleTouchHelperInstanceOnTouchDown;
        TouchHelper.Instance.OnTouchUpEvent += HandleTouchHelperInstanceOnTouchUp;

        // Seeds the accumulated rotation from the current camera so the first LateUpdate does not
        // snap.
        desiredRotation = Camera.main.transform.rotation;

		// One rect per weapon, sized from the weapon count at Start; OnGUI indexes this array in
		// step with Weapons.
		weaponButtons = new Rect[GameBehaviour.Instance.PlayerShip.Weapons.Length];
		for (int i = 0; i < weaponButtons.Length; i++)
		{
			weaponButtons[i] = new Rect();
		}
    }

	private void HandleTouchHelperInstanceOnTouchDown(Vector2 arg1, int arg2)
	{
		// Touch-downs are ignored during cinematics, though touch-up still runs and hides the fire
		// highlight.
		if (GameBehaviour.Instance.CurrentLevelClass.cinematicEffect) return;
        // Touch positions arrive bottom-up; flipping Y matches the top-down rects that OnGUI
        // records.
        arg1 = SwapY(arg1);
		// Fire zone is the bottom-right square of side 40% of height: on 1280x720, x > 992 and y >
		// 432. It is tested before any button, so it wins on overlap.
		float buttonSize = Screen.height*0.4f;
		if (arg1.x > Screen.width - buttonSize && arg1.y > Screen.height - buttonSize)
		{
			disableFireHelp = true;
			// The fire help is dismissed even when the current weapon is disabled and nothing
			// fires.
			if (ShipMy.instance.CurrentWeapon.Disabled) return;
			buttonFire.renderer.enabled = true;
			ShipMy.instance.PlayerFire();
			return;
		}
		for (int i = 0; i < weaponButtons.Length; i++)
		{
			if (weaponButtons[i].Contains(arg1) && !GameBehaviour.Instance.PlayerShip.Weapons[i].Disabled)
			{
				GameBehaviour.Instance.PlayerShip.SelectWeapon(i);
				return;
			}
		}
		if (shieldButtonRect.Contains(arg1) && GameBehaviour.Instance.PlayerShip.ShieldUltimateStatus == UltimateStatusEnum.Ready)
		{
			GameBehaviour.Instance.PlayerShip.ShieldUltimateActivate();
			return;
		}
		if (empButtonRect.Contains(arg1) && GameBehaviour.Instance.PlayerShip.EMPUltimateStatus == UltimateStatusEnum.Ready)
		{
			GameBehaviour.Instance.PlayerShip.EMPUltimateActivate();
			return;
		}
		// Only touches within the pad radius start the joystick, e.g. 144 px for a 288 px pad.
		// Touches that miss every control are dropped here.
		if (Vector2.Distance(analogCenter, arg1) > analogSize / 2) return;
		disableAnalogHelp = true;
		analogUsed = true;
		analogFinger = arg2;
	}

	/// <summary>
	/// Any touch release hides the fire highlight; only the joystick finger's release stops the
	/// joystick.
	/// </summary>
	private void HandleTouchHelperInstanceOnTouchUp(Vector2 arg1, int arg2)
	{
		buttonFire.renderer.enabled = false;
		if (arg2 != analogFinger) return;
		analogPosition = Vector2.zero;
		analogUsed = false;
	}

	private void HandleTouchHelperInstanceOnDrag(Vector2 arg1, int arg2)
	{
		// Only the finger that went down on the pad steers.
		if (!analogUsed || arg2 != analogFinger) return;
		arg1 = SwapY(arg1);
		// Offset from the pad center divided by the radius: with a 144 px radius, a touch 72 px
		// right gives x = 0.5. Longer vectors are normalized to length 1.
		analogPosition = (arg1 - analogCenter) / (analogSize / 2);
		if (analogPosition.magnitude > 1)
		{
			analogPosition.Normalize();
		}
	}

    Vector2 SwapY(Vector2 v)
    {
        return new Vector2(v.x, Screen.height - v.y);
    }
    void OnDestroy()
    {
        TouchHelper.Instance.OnDragEvent -= HandleTouchHelperInstanceOnDrag;
        TouchHelper.Instance.OnTouchDownEvent -= HandleTouchHelperInstanceOnTouchDown;
        TouchHelper.Instance.OnTouchUpEvent -= HandleTouchHelperInstanceOnTouchUp;
    }
    
	void Update()
	{
		// Geometry is rebuilt each frame so it follows resolution or orientation changes.
		analogSize = (int)(Screen.height*0.4f);
		// On a 720 px tall screen this is (2, 430, 288, 288), centered at (146, 574).
		analogRect = new Rect(analogBorder, Screen.height - analogSize - analogBorder, analogSize, analogSize);
		analogCenter = analogRect.center;

		// GUI camera viewport x: for 16:9 it is 0.6 + (1 - 0.5625) * 0.4 = 0.775.
		float touchSizePerc = 0.6f + (1 - (float)Screen.height / (float)Screen.width) * 0.4f;
		cameraGUI.rect = new Rect(touchSizePerc, 0, 0.4f, 0.4f);
		// Icon scales ease toward 1 for the selected weapon and toward 0 for the others; OnGUI
		// uses them to enlarge buttons.
		float[] scale = GameBehaviour.Instance.PlayerShip.WeaponIconScale;
		for (int i = 0; i < scale.Length; i++)
		{
			if (i == GameBehaviour.Instance.PlayerShip.CurrentWeaponIndex)
			{
				scale[i] = Mathf.Lerp(scale[i], 1, Time.deltaTime*10);
			}
			else scale[i] = Mathf.Lerp(scale[i], 0, Time.deltaTime*10);
		}
	}

    void LateUpdate()
    {
		// Lock-on square is 30% of screen height on a side, centered on screen.
		float size = 0.3f * Screen.height;
		lockRect = new Rect(Screen.width / 2f - size / 2, Screen.height / 2f - size / 2, size, size);
		var targets = GameBehaviour.Instance.GetObjectsInRect<Ship>(lockRect).Where(o => o.Team != ShipTeamEnum.Ally).ToArray();
		if (targets.Length == 0)
		{
			currentTarget = null;
		}
		else if (targets.Length > 0)
		{
			// The current target is kept while it stays in the square; otherwise the first
			// candidate is taken.
			if (currentTarget == null || targets.All(t => t != currentTarget))
			{
				var newTarget = targets.FirstOrDefault();
				if (newTarget != null)
				{
					currentTarget = newTarget;
				}
			}
		}
		if (cameraGUI.enabled)
			desiredRotation *= Quaternion.Euler(analogPosition.y * sensitivity * Time.deltaTime * 100, analogPosition.x * sensitivity * Time.deltaTime * 100, 0);
		Quaternion camRotation = Quaternion.Lerp(Camera.main.transform.localRotation, desiredRotation, Time.deltaTime * 15);
		Quaternion lookRotation;
		// Sentinel for "no aim point": clamped to `size`, it pushes the balance goal to 0.
		float distanceToTargetFromCameraCenter = 99999;
		// An explicit LookTarget overrides lock-on, which only aims while the joystick is idle.
		// Writing desiredRotation makes free look resume from the aimed direction.
		if (LookTarget != null)
		{

            var targetVec = (LookTarget.position - Camera.main.transform.position).normalized;
            lookRotation = Quaternion.Lerp(Camera.main.transform.localRotation, Quaternion.LookRotation(targetVec, Camera.main.transform.up), Time.deltaTime * 30);
			desiredRotation = lookRotation;
            distanceToTargetFromCameraCenter = Vector2.Distance(new Vector2(Screen.width / 2f, Screen.height / 2f), Camera.main.WorldToScreenPoint(LookTarget.position));
		}
		else if (currentTarget != null && analogPosition.magnitude == 0)
		{
			var targetVec = (currentTarget.transform.position - Camera.main.transform.position).normalized;
            lookRotation = Quaternion.Lerp(Camera.main.transform.localRotation, Quaternion.LookRotation(targetVec, Camera.main.transform.up), Time.deltaTime * 10);
            desiredRotation = lookRotation;
            distanceToTargetFromCameraCenter = Vector2.Distance(new Vector2(Screen.width / 2f, Screen.height / 2f), Camera.main.WorldToScreenPoint(currentTarget.transform.position));
		}
		else
		{
            lookRotation = camRotation;
		}

		// Steering decays the blend toward pure joystick control. When idle, it eases toward 1 -
		// d/size: on a 720 px screen (size 216), a target 54 px from center gives 0.75.
		if (analogPosition.magnitude > 0)
		{
			balance = Mathf.Lerp(balance, 0, Time.deltaTime);
		}
		else
		{
			balance = Mathf.Lerp(balance, (1 - Mathf.Clamp(distanceToTargetFromCameraCenter, 0, size) / size), Time.deltaTime);
		}
        Camera.main.transform.localRotation = Quaternion.Lerp(camRotation, lookRotation, balance);
        

        if (target != null)
        {
            // Places the camera `distance` units behind along its forward axis and 0.3 of that
            // above; with distance 30 that is 30 back and 9 up.
            trueCameraPos = target.transform.position - Camera.main.transform.forward * distance + Camera.main.transform.up * distance * 0.3f;
            
            //collision detection
            Vector3 trueCamPos;
            RaycastHit hit;
            Vector3 diff = trueCameraPos - target.transform.position;
            // Layer mask 1024 is bit 10, so only that layer blocks the camera. On a hit, the
            // camera sits 0.5 units off the surface along its normal.
            if (Physics.Raycast(target.transform.position, diff.normalized, out hit, diff.magnitude, 1024))
            {
                trueCamPos = hit.point + hit.normal * 0.5f;
            }
            else
            {
                trueCamPos = trueCameraPos;
            }
            Camera.main.transform.position = trueCamPos;
        }
		// Shake sets the baseline 0.5 s in the past, so strength starts at 0.5 and fades to 0 over
		// half a second.
		float shake = 1.0f - (Time.realtimeSinceStartup - shakeTime);
		if (shake > 0)
		{
			// Random jitter about the camera's right and up axes, scaled by the remaining shake
			// strength.
			Camera.main.transform.RotateAround(Camera.main.transform.right, (UnityEngine.Random.value - 0.5f) * 0.05f * shake);
			Camera.main.transform.RotateAround(Camera.main.transform.up, (UnityEngine.Random.value - 0.5f) * 0.05f * shake);
		}
    }

    public void BlinkUlt(bool enabled)
    {
        blinkUlt = enabled;
    }

    void OnGUI()
	{
        // With the HUD hidden nothing is drawn, and the recorded button rects keep their last
        // values.
        if (!IsGuiEnabled) return;
		GUI.skin = skin;
        OptionsBehaviour.CheckFonts();
		GUI.DrawTexture(analogRect, analogTexture);
		// The thumb is drawn at the pad center plus deflection times the radius; Y is added
		// because the deflection is already top-down.
		GUI.DrawTexture(new Rect(analogBorder + analogSize / 2 - analogPointSize / 2 + analogPosition.x * analogSize * 0.5f,
				Screen.height - analogBorder - analogSize / 2 - analogPointSize / 2 + analogPosition.y * analogSize * 0.5f,
				analogPointSize, analogPointSize), analogPointTexture);

		float size = Screen.height * 0.2f;
		GUI.DrawTexture(new Rect(Screen.width / 2 - size / 2, Screen.height / 2 - size / 2, size, size), crossHairTexture);

		// Weapon bar fills the middle half of the width in the bottom quarter, centered by
		// flexible spaces.
		Rect rect = new Rect(Screen.width * 0.25f, Screen.height * 0.75f, Screen.width * 0.5f, Screen.height * 0.25f);
		GUILayout.BeginArea(rect);
		{
			GUILayout.BeginHorizontal();
			{
				GUILayout.FlexibleSpace();
				int i = 0;
				float[] scale = GameBehaviour.Instance.PlayerShip.WeaponIconScale;
				foreach (var weapon in GameBehaviour.Instance.PlayerShip.Weapons)
				{
				    // Every weapon button is greyed while the shield ultimate is active.
				    GUI.enabled = GameBehaviour.Instance.PlayerShip.ShieldUltimateStatus != UltimateStatusEnum.Activated;
					if (weapon.Disabled)
					{
						GUI.enabled = false;
					}
					// On 1280x720 the base is min(90, 128) = 90; at icon scale 1 it grows by a
					// quarter to 112.
					int weaponButtonSize = Mathf.Min(Screen.height / 8, Screen.width / 10);
					weaponButtonSize += (int)(weaponButtonSize*scale[i]*0.25f);
                    GUILayout.BeginVertical(GUILayout.Width((int)(weaponButtonSize * 1.3f)));
                    GUILayout.FlexibleSpace();
                    ShipClassEnum playerShipClass = GameBehaviour.Instance.PlayerShip.Stuff.ShipClass;
                    // Highlights the weapon matched to the target's class: laser for the same
                    // class, autocannon for lower, missile for higher. These are the badges drawn
                    // below.
                    if (currentTarget != null && ((currentTarget.Stuff.ShipClass == playerShipClass && weapon.Type == WeaponTypeEnum.Laser)
                        || (currentTarget.Stuff.ShipClass < playerShipClass && weapon.Type == WeaponTypeEnum.Autocannon)
                        || (currentTarget.Stuff.ShipClass > playerShipClass && weapon.Type == WeaponTypeEnum.Missile)))
                    {
                        GUILayout.Box(string.Empty, "recommendetWeapon", GUILayout.Height(weaponButtonSize));
                    }
                    else
                        GUILayout.Box(string.Empty, "weaponButton", GUILayout.Height(weaponButtonSize));
					
					Rect lastRect = GUILayoutUtility.GetLastRect();
					// Rects are recorded only on Repaint, since layout passes report placeholder
					// rects. Touch handlers read these stored values.
					if (Event.current.type == EventType.Repaint)
					{
						Vector3 weaponButtonScreenPosition = GUIUtility.GUIToScreenPoint(new Vector2(lastRect.x, lastRect.y));
						weaponButtons[i] = new Rect(weaponButtonScreenPosition.x, weaponButtonScreenPosition.y, weaponButtonSize, weaponButtonSize);
					}
					int iconSize = (int)(weaponButtonSize*0.9f);
					if (!GUI.enabled)
					{
						GUI.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
					}
					GUI.DrawTexture(new Rect(lastRect.center.x - iconSize / 2f, lastRect.center.y - (int)(iconSize / 2f), iconSize, iconSize), weapon.Icon);
					GUI.color = Color.white;
					Rect Brect = new Rect(lastRect.center.x - iconSize / 2f, lastRect.center.y - (int)(iconSize *0.85f), iconSize, (int)(iconSize * 0.25f));
					if (weapon.Type == WeaponTypeEnum.Autocannon)
				    {
				        GUI.Label(Brect, classWeaponLow);
				    }
					if (weapon.Type == WeaponTypeEnum.Laser)
					{
						GUI.Label(Brect, classWeaponSame);
					}
					if (weapon.Type == WeaponTypeEnum.Missile)
					{
						GUI.Label(Brect, classWeaponHight);
					}
					// Cooldown fraction c covers the bottom c of the button: c = 0.25 on a 112 px
					// button starts 84 px down and is 28 px tall.
					lastRect.y += lastRect.height*(1f - GameBehaviour.Instance.PlayerShip.WeaponCooldown);
					lastRect.height *= GameBehaviour.Instance.PlayerShip.WeaponCooldown;
					GUI.DrawTexture(lastRect, cdTexture);
                    GUILayout.EndVertical();
                    // Restores GUI state so greying does not carry over to the next button.
                    GUI.enabled = true;
					i++;
				}
				GUILayout.FlexibleSpace();
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndArea();
		float ultimateButtonSize = Screen.height * 0.15f;
		float ultimateMargin = ultimateButtonSize*0.3f;
		GUILayoutOption[] slotAvailableOption = {GUILayout.Width(ultimateButtonSize), GUILayout.Height(ultimateButtonSize)};
		// Ultimates stack in the top half at the right edge, inset by 30% of the button size.
		Rect ultRect = new Rect(Screen.width - ultimateButtonSize - ultimateMargin, 0, ultimateButtonSize, Screen.height * 0.5f);
		GUILayout.BeginArea(ultRect);
		{
			GUILayout.FlexibleSpace();
			if (GameBehaviour.Instance.PlayerShip.ShieldUltimateStatus != UltimateStatusEnum.None)
			{
				GUI.enabled = (GameBehaviour.Instance.PlayerShip.ShieldUltimateStatus == UltimateStatusEnum.Ready);
				if (GUI.enabled && blinkUlt)
				{
					// Brightness ramps from black to full each second of real time, then restarts.
					float blink = Time.realtimeSinceStartup % 1;
					GUI.color = new Color(blink, blink, blink, 1);
				}
			    if (!GUI.enabled)
			    {
			        GUI.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			    }
				GUILayout.Box(string.Empty, "button", slotAvailableOption);
				Rect shieldRect = GUILayoutUtility.GetLastRect();
                GUI.DrawTexture(shieldRect, shieldUlt);
			    GUI.enabled = true;
				GUI.color = Color.white;
				if (Event.current.type == EventType.Repaint)
				{
					Vector3 weaponButtonScreenPosition = GUIUtility.GUIToScreenPoint(new Vector2(shieldRect.x, shieldRect.y));
					// Recorded only while the ultimate exists; touches additionally require Ready
					// status.
					shieldButtonRect = new Rect(weaponButtonScreenPosition.x, weaponButtonScreenPosition.y, ultimateButtonSize, ultimateButtonSize);
				}
				if (GameBehaviour.Instance.PlayerShip.ShieldUltimateStatus == UltimateStatusEnum.Cooldown)
				{
					shieldRect.y += shieldRect.height * (1f - GameBehaviour.Instance.PlayerShip.ShieldUltimateCooldown);
					shieldRect.height *= GameBehaviour.Instance.PlayerShip.ShieldUltimateCooldown;
					GUI.DrawTexture(shieldRect, cdTexture);
				}
				GUILayout.FlexibleSpace();
			}
			if (GameBehaviour.Instance.PlayerShip.EMPUltimateStatus != UltimateStatusEnum.None)
			{
				GUI.enabled = (GameBehaviour.Instance.PlayerShip.EMPUltimateStatus == UltimateStatusEnum.Ready);
				if (GUI.enabled && blinkUlt)
				{
					float blink = Time.realtimeSinceStartup % 1;
					GUI.color = new Color(blink, blink, blink, 1);
				}

                if (!GUI.enabled)
                {
                    GUI.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
                }
				GUILayout.Box(empUlt, "button", slotAvailableOption);
				Rect empRect = GUILayoutUtility.GetLastRect();
                GUI.DrawTexture(empRect, empUlt);
                GUI.enabled = true;
                GUI.color = Color.white;

			    if (Event.current.type == EventType.Repaint)
			    {
			        Vector3 weaponButtonScreenPosition = GUIUtility.GUIToScreenPoint(new Vector2(empRect.x, empRect.y));
			        empButtonRect = new Rect(weaponButtonScreenPosition.x, weaponButtonScreenPosition.y, ultimateButtonSize, ultimateButtonSize);
			    }
                if (GameBehaviour.Instance.PlayerShip.EMPUltimateStatus == UltimateStatusEnum.Cooldown)
                {
                    empRect.y += empRect.height * (1f - GameBehaviour.Instance.PlayerShip.EMPUltimateCooldown);
                    empRect.height *= GameBehaviour.Instance.PlayerShip.EMPUltimateCooldown;
                    GUI.DrawTexture(empRect, cdTexture);
                }
			}
			GUILayout.FlexibleSpace();
		}
		GUILayout.EndArea();

        // Help overlays appear only on mission 1.
        if (GameInfo.Instance.Mission.Id == 1)
        {
            DrawHelp();
        }
	}

    private void DrawHelp()
    {
        if (!disableAnalogHelp)
        {
            GUI.DrawTexture(new Rect(0, Screen.height / 2, Screen.height * 0.64f, Screen.height / 2), helpLeft);
            GUI.Label(new Rect(0, Screen.height * 0.4f, Screen.height * 0.44f, Screen.height * 0.1f), L._("help_analog"), "H1.Center");
        }
        if (!disableFireHelp)
		{
			GUI.DrawTexture(new Rect(Screen.width - Screen.height * 0.71f, Screen.height / 2, Screen.height * 0.71f, Screen.height / 2), helpRight);
            GUI.Label(new Rect(Screen.width - Screen.height * 0.51f, Screen.height * 0.4f, Screen.height * 0.51f, Screen.height * 0.1f), L._("help_fire"), "H1.Center");
        }
    }

    public void Shake()
	{
		// Starts a half-strength shake that LateUpdate fades out.
		shakeTime = Time.realtimeSinceStartup - 0.5f;
	}

    public bool IsGuiEnabled { get { return cameraGUI.enabled; } }

    public void GUIEnabled(bool enabled)
    {
        cameraGUI.enabled = enabled;
    }
}
