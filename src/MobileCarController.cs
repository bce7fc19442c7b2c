/*
 * Turns touches and device tilt into driving input for the base car controller, using one of three
 * steering schemes read from settings: a drawn wheel dragged by a finger, accelerometer tilt, or
 * left and right arrow buttons. Awake lays out the wheel and touch regions from the screen size,
 * destroys the arrow buttons the wheel and tilt schemes don't use, and starts LateResize. GetInput
 * walks every touch on each call to produce throttle, brake, steer and gear requests, and also
 * turns or switches the camera. hudVisibility sets enableControls, which gates nearly all of that
 * handling, and OnGUI draws the wheel rotated by the angle GetInput keeps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MobileCarController : CarController
{
	//////// FIELDS /////////
	private int wheelTouchId = -1;
	
	
	[System.Serializable]
	public class TouchButton
	{
		public GUITexture texture;
		public float alphaButtonDown = 0.2f;
		public float alphaButtonReleased = 0.3f;
	}
	
	[System.Serializable]
	public class MobileSteeringWheel
	{
		public Texture2D texture;
		public float size;
		/// <summary>
		/// Limit in degrees either way; convertedWheelAngle maps plus or minus this value to a
		/// steer of minus or plus 1.
		/// </summary>
		public float maximumAngle = 500.0f;
		/// <summary>
		/// Degrees per second that a released wheel turns back toward zero.
		/// </summary>
		public float wheelFreeSpeed = 500.0f;
		public bool draw = true;
		
		public Vector2 cornerOffset = Vector2.zero;
		public Vector2 deltaPivot = Vector2.zero;
	}
	
	
	public TouchButton throttleButton;
	public TouchButton brakeButton;
	public TouchButton reverseButton;
	public TouchButton steerArrowLeft;
	public TouchButton steerArrowRight;
	public HudElement camFar;
	public HudElement camTop;
	public HudElement camNear;
	public CameraController cam;
	public Texture2D showSpinRect;
	
	public MobileSteeringWheel steeringWheel;
	
	
	
	float wheelAngle;
	float wheelAngleConverted;
	bool wheelBeingHeld;
	
	/// <summary>
	/// wheelPosition and wheelTouchArea use GUI coordinates with the origin at the top left, while
	/// wheelCenter uses touch coordinates with the origin at the bottom left, hence the h minus y
	/// flips in Awake.
	/// </summary>
	Rect wheelPosition;
	Rect wheelTouchArea;
	Vector2 wheelCenter;
	/// <summary>
	/// The holding finger's angle from the previous step, against which each new angle is measured.
	/// </summary>
	float wheelTempAngle;
	
	bool wheelDraw;
	
	/// <summary>
	/// 0 is the wheel, 1 is tilt and 2 is the arrow buttons.
	/// </summary>
	int inputType;

	Rect spinTouchArea;
	
	/// <summary>
	/// Stays false until hudVisibility shows the HUD, so tilt and all button, wheel and camera
	/// touches are ignored before that; only releasing the wheel still runs.
	/// </summary>
	bool enableControls;
	
	CarBehavior cb;
	
	//////// METHODS /////////
	private void Awake()
	{
		inputType = IO.Settings.InputHud;
		
		float w = Screen.width;
		float h = Screen.height;
		
		//load the comp
		cb = GetComponent<CarBehavior>();
		
		// Compared with raw touch positions, so on a 1280x720 screen it covers x 480 to 800 and y
		// 480 to 720, the top third.
		spinTouchArea = new Rect(w / 2 - w / 8, h - h / 3, w / 4, h / 3);
		if (showSpinRect != null)
		{
			GameObject showSpin = new GameObject("showSpin");
			showSpin.AddComponent<GUITexture>();
			// A zero scale lets pixelInset place the GUITexture in plain pixels.
			showSpin.transform.localScale = new Vector3(0, 0, 1);
			showSpin.guiTexture.texture = showSpinRect;
			showSpin.guiTexture.pixelInset = spinTouchArea;
		}
		
		switch (inputType)
		{
			case 0:
				float m = IO.Settings.SizeMul;
				// With m = 1 and a ControlWheelSize of 2 the wheel is 240 + 6 * 2 = 252 pixels.
				steeringWheel.size = 240f * m + Mathf.FloorToInt(6 * m) * IO.Settings.ControlWheelSize;
				steeringWheel.cornerOffset = 
					((IO.Settings.MirrorHud == 0) ? new Vector2(25f * m, 25f * m) : new Vector2(Screen.width - steeringWheel.size - 25f * m, 25 * m));
				wheelBeingHeld = false;
						
				wheelPosition = new Rect(steeringWheel.cornerOffset.x, h - steeringWheel.size - steeringWheel.cornerOffset.y,
										   steeringWheel.size, steeringWheel.size);
				wheelCenter = new Vector2(wheelPosition.x + wheelPosition.width * 0.5f, h - wheelPosition.y - wheelPosition.height * 0.5f);
				
				wheelAngle = 0;
						
				// The touch area is 1.4 times the wheel, centred on it, so slightly missed grabs
				// still catch.
				float touchSize = steeringWheel.size * 1.4f;
				wheelTouchArea = new Rect(wheelPosition.center.x - touchSize * 0.5f, wheelPosition.center.y - touchSize * 0.5f, touchSize, touchSize);

		
				Destroy(steerArrowLeft.texture.gameObject);
				Destroy(steerArrowRight.texture.gameObject);
			
				break;
			case 1:
				//tilt
				Destroy(steerArrowLeft.texture.gameObject);
				Destroy(steerArrowRight.texture.gameObject);
				
				break;
			case 2:
				//buttons
				break;
		}
		
		StartCoroutine(LateResize());
	}
	
	//CONTROLLER
	//CONTROLLER
	//CONTROLLER
	//CONTROLLER
	//CONTROLLER
	//CONTROLLER
	//CONTROLLER
	//CONTROLLER
	//CONTROLLER
	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput,
	                                  out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		clutchInput = 0.0f;
		startEngineInput = false;
		
		switch (inputType)
		{
			case 0:
				//wheel
				convertedWheelAngle();
				// This uses wheelAngle as left by the previous call, since the touch loop below
				// updates it afterwards.
				steerInput = wheelAngleConverted;
				break;
			case 1:
				if (enableControls) {
					float level = UnityEngine.Input.acceleration.x;

					// Tilt within 0.025 of level gives no steering, and larger tilt is capped at 1
					// either way.
					float clampedLevel = level < -0.025f ? Mathf.Clamp(level, -1f, -0.025f) : level > 0.025f ? Mathf.Clamp(level, 0.025f, 1f) : 0f;

					// A signed power of 1.5 softens small tilts: 0.25 gives 0.125, then 0.3125
					// after the 2.5 gain; full tilt gives 2.5.
					float angleChange = clampedLevel < 0
								? -Mathf.Pow(-clampedLevel, 1.5f)
								: Mathf.Pow(clampedLevel, 1.5f);

					steerInput = angleChange * 2.5f;
				} else {
					steerInput = 0;
				}
				break;
			case 2:
				//buttons
				steerInput = 0;
				break;
			default:
				steerInput = 0;
				break;
		}
		
		// These are reset on every call, so a pedal acts only while a finger is on its button.
		throttleInput = 0;
		brakeInput = 0;
		handbrakeInput = 0;
		bool shouldUp = false;
	    bool shouldDown = false;
		
		int touchCount = Input.touchCount;
		for (int i = 0; i < touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);

			if (enableControls) {
				if (touch.phase != TouchPhase.Ended && throttleButton.texture.enabled && throttleButton.texture.HitTest(touch.position))
                {
                    // With gear below 1 and velo above 1 the throttle brakes; with gear below 2
                    // otherwise it asks for one gear up; only from gear 2 does it apply throttle.
                    if (drivetrain.gear < 1 && drivetrain.velo > 1) {
                        brakeInput = 1;
                    } else if (drivetrain.gear < 2) {
                        shouldUp = true;
                    } else {
                        throttleInput = 1 * cb.overrideThrottle;
                    }
                }

                if (touch.phase != TouchPhase.Ended && brakeButton.texture.enabled && brakeButton.texture.HitTest(touch.position))
                {
                    brakeInput = 1;
                }

                if (touch.phase != TouchPhase.Ended && reverseButton.texture.enabled && reverseButton.texture.HitTest(touch.position))
                {
                    // Gear 1 or above with velo above 1 brakes; any other nonzero gear with velo
                    // below 2 asks for one gear down; only gear 0 applies throttle.
                    if (drivetrain.gear >= 1 && drivetrain.velo > 1) {
                        brakeInput = 1;
                    } else if (drivetrain.gear != 0 && drivetrain.velo < 2) {
                        shouldDown = true;
                    } else if (drivetrain.gear == 0) {
                        throttleInput = 1 * cb.overrideThrottle;
                    }
                }
			}
			


			switch(inputType){
				case 0:
					//wheel
                    if (enableControls && touch.phase == TouchPhase.Began)
					{
                        // The y value is flipped to match the GUI coordinates of wheelTouchArea.
                        if (wheelTouchArea.Contains(new Vector2(touch.position.x, Screen.height - touch.position.y)))
                        {
                            // Vector2.Angle is unsigned, from 0 to 180 degrees off straight up, so
                            // the side of the centre decides the direction below.
                            wheelTempAngle = Vector2.Angle(Vector2.up, touch.position - wheelCenter);
                            wheelTouchId = touch.fingerId;
                            wheelBeingHeld = true;
                        }
					}
					
                    if (enableControls && wheelBeingHeld && touch.fingerId == wheelTouchId)
                    {
                        float newTempWheelAngle = Vector2.Angle(Vector2.up, touch.position - wheelCenter);

                        // ignore touches too close to the center
                        if (Vector2.Distance(touch.position, wheelCenter) > 20)
                        {
                            // On the right a growing angle is a clockwise drag and lowers
                            // wheelAngle; on the left a growing angle raises it.
                            if (touch.position.x > wheelCenter.x)
                            {
                                wheelAngle -= (newTempWheelAngle - wheelTempAngle);
                            } else
                            {
                                wheelAngle += (newTempWheelAngle - wheelTempAngle);
                            }
                        }
						
						if (wheelAngle > steeringWheel.maximumAngle)
						{
							wheelAngle = steeringWheel.maximumAngle;
						} else if (wheelAngle < -steeringWheel.maximumAngle)
						{
							wheelAngle = -steeringWheel.maximumAngle;
						}

                        // This is stored even inside the 20 pixel zone, so a finger that moves out
                        // of the centre does not make the wheel jump.
                        wheelTempAngle = newTempWheelAngle;
                    }

                    // A wheel finger that ends or is cancelled releases the wheel, even while
                    // controls are disabled.
                    if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && touch.fingerId == wheelTouchId)
					{
						wheelBeingHeld = false;
                        wheelTouchId = -1;
					}
					break;
				case 1:
					//tilt
					break;
				case 2:
					//buttons		
                    if (enableControls && touch.phase != TouchPhase.Ended && steerArrowLeft.texture.enabled && steerArrowLeft.texture.HitTest(touch.position))
                    {
                        // When touches hit both arrows, the touch handled last decides the steer.
                        steerInput = -1;
                    }
							
                    if (enableControls && touch.phase != TouchPhase.Ended && steerArrowRight.texture.enabled && steerArrowRight.texture.HitTest(touch.position))
                    {
                        steerInput = 1;
                    }
					
					break;
			}

            // The wheel finger is excluded so that a drag crossing this area does not turn the
            // camera; each touch adds at most 15 degrees per call.
            if (enableControls && touch.phase != TouchPhase.Ended && spinTouchArea.Contains(touch.position) && touch.fingerId != wheelTouchId)
            {
				cam.yawAngle += Mathf.Clamp(touch.deltaPosition.x, -15f, 15f);
            }


            // Only a Began phase counts, so a held finger switches the view once, and the yaw
            // resets to 0.
            if (enableControls &&touch.phase == TouchPhase.Began && camFar.guiTexture.HitTest(touch.position))
            {
                cam.ViewMode = CameraController.ViewModes.Far;
				cam.yawAngle = 0;
            }
            if (enableControls && touch.phase == TouchPhase.Began && camTop.guiTexture.HitTest(touch.position))
            {
                cam.ViewMode = CameraController.ViewModes.Top;
				cam.yawAngle = 0;
            }
            if (enableControls &&touch.phase == TouchPhase.Began && camNear.guiTexture.HitTest(touch.position))
            {
                cam.ViewMode = CameraController.ViewModes.Near;
				cam.yawAngle = 0;
            }
		}

		// At most one gear step is made per call, and up and down requests in the same call cancel
		// out.
		targetGear = drivetrain.gear;

		if (shouldUp && !shouldDown)
		{
			targetGear += 1;
			
		} else if (shouldDown && !shouldUp)
		{
			targetGear -= 1;
		}
		
		
		//recenter the wheel
		if (inputType == 0 && !wheelBeingHeld && !Mathf.Approximately(0, wheelAngle))
		{
			// With a speed of 500 and a deltaTime of 0.02 the step is 10 degrees, so an angle of 6
			// snaps to 0 and an angle of 30 becomes 20.
			float wheelFreeMove = steeringWheel.wheelFreeSpeed * Time.deltaTime;
			
			if (Mathf.Abs(wheelFreeMove) > Mathf.Abs(wheelAngle))
			{
				//stop
				wheelAngle = 0;
			} else
			{
				//move it towards center
				if (wheelAngle > 0)
				{
					wheelAngle -= wheelFreeMove;
				} else
				{
					wheelAngle += wheelFreeMove;
				}
			}
		}
	}


	public void hudVisibility(bool show, bool pause)
	{
		// A grey tint at 0.4 alpha shows the buttons and a zero alpha hides them.
		Color c = new Color(0.5f, 0.5f, 0.5f, show ? 0.4f : 0f);

		switch(inputType)
		{
			case 0:
				throttleButton.texture.color = reverseButton.texture.color = brakeButton.texture.color = c;
				
				// A pause hides or shows the camera buttons at once, while other calls blend them.
				if (!pause)
				{
				
					if (camFar != null)
						camFar.blend(show);
					
					if (camTop != null)
						camTop.blend(show);
					
					if (camNear != null)
						camNear.blend(show);
				}
				else {
					camFar.blendInstant(show);
					camTop.blendInstant(show);
					camNear.blendInstant(show);
				}
				
				// Only the wheel scheme has a drawn wheel to hide.
				enableControls = wheelDraw = show;

								
				break;
			case 1:
				throttleButton.texture.color = reverseButton.texture.color = brakeButton.texture.color = c;
				
				if (!pause)
				{
				
					if (camFar != null)
						camFar.blend(show);
					
					if (camTop != null)
						camTop.blend(show);
					
					if (camNear != null)
						camNear.blend(show);
				}
				else {
					camFar.blendInstant(show);
					camTop.blendInstant(show);
					camNear.blendInstant(show);
				}				
				
				enableControls = show;
				break;
			case 2:
				// Only this scheme tints the arrows, since Awake destroys them in the other two.
				throttleButton.texture.color = steerArrowRight.texture.color = steerArrowLeft.texture.color
					= reverseButton.texture.color = brakeButton.texture.color = c;
				
				if (!pause)
				{
				
					if (camFar != null)
						camFar.blend(show);
					
					if (camTop != null)
						camTop.blend(show);
					
					if (camNear != null)
						camNear.blend(show);
				}
				else {
					camFar.blendInstant(show);
					camTop.blendInstant(show);
					camNear.blendInstant(show);
				}
				
				
				enableControls = show;
				break;
		}
	}
	
	IEnumerator LateResize()
	{
		//resize
		float ssMul = IO.Settings.SizeMul;
		
		// With ssMul = 1 and a ControlButtonSize of 3 this is 112 + 18 = 130 pixels, in a rect
		// centred on each button's position.
		int buttonSize =  Mathf.FloorToInt(112 * ssMul) + Mathf.FloorToInt(6 * ssMul) * IO.Settings.ControlButtonSize; 
		Rect fixedRect = new Rect(-(buttonSize * 0.5f), -(buttonSize * 0.5f), buttonSize, buttonSize);
		
		// The sizes are applied one second after Awake starts this coroutine.
		yield return new WaitForSeconds(1f);
		
		// This Unity object check skips buttons whose objects were destroyed.
		if (throttleButton.texture)
		{
			throttleButton.texture.pixelInset = fixedRect;
		}
		
		if (brakeButton.texture)
		{
			brakeButton.texture.pixelInset = fixedRect;
		}
		
		if (reverseButton.texture)
		{
			reverseButton.texture.pixelInset = fixedRect;
		}
		
		if (steerArrowLeft.texture)
		{
			steerArrowLeft.texture.pixelInset = fixedRect;
		}
		
		if (steerArrowRight.texture)
		{
			steerArrowRight.texture.pixelInset = fixedRect;
		}
	}
	
	void convertedWheelAngle()
	{
        // The result is wheelAngle divided by maximumAngle and negated: with a maximum of 500, an
        // angle of -250 gives a steer of 0.5.
        float angleRange = -steeringWheel.maximumAngle - steeringWheel.maximumAngle;
        float steerRange = -2;
        float rangeRatio = steerRange / angleRange;
        wheelAngleConverted = -wheelAngle * rangeRatio;
	}

	void OnGUI()
	{
		if (inputType == 0 && wheelDraw)
		{
			// The matrix is restored after drawing so that the rotation does not carry over to
			// other GUI drawing.
			Matrix4x4 prevGUIMatrix = GUI.matrix;
			
			GUIUtility.RotateAroundPivot(-wheelAngle, wheelPosition.center + steeringWheel.deltaPivot);
			GUI.DrawTexture(wheelPosition, steeringWheel.texture);
			GUI.matrix = prevGUIMatrix;
		}
	}
}
