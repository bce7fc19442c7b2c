/*
 * Settings screen for on-screen driving controls. It shows pedal buttons and an
 * immediate-mode-drawn steering wheel at the sizes stored in IO.Settings, and two scaler buttons
 * change those sizes: clicks on their left 30% shrink and on their right 30% grow. Start loads the
 * sizes and hides everything. SetActivity(true) recomputes the sizes and shows the controls, and
 * while active each mouse release checks both scalers, adjusts ControlButtonSize or
 * ControlWheelSize and recomputes the layout. loadInterface must run before updateInterface
 * because only it sets the wheel's corner offset.
 */
using UnityEngine;

public class SetupControlSizes : MonoBehaviour {

	[System.Serializable]
	public class EmulatedUiButton
	{
		public GUITexture Graphic;
		public GUIText Message;

		/// <summary>
		/// Unity's object-to-bool check lets either part be left unassigned.
		/// </summary>
		public void Visible (bool state)
		{
			if (Graphic)
				Graphic.enabled = state;
			if (Message)
				Message.enabled = state;
		}
		public void TextMsgReplace (string msg)
		{
			if (Message)
				Message.text = msg;
		}
	}
	[System.Serializable]
	public class EmulatedSteerWheel
	{
		public Texture2D texture;

		/// <summary>
		/// cornerOffset is the wheel's pixel distance from the bottom-left corner; placement uses
		/// GUI coordinates with y down, while texCenter uses screen coordinates with y up.
		/// </summary>
		[HideInInspector]
		public Vector2
			cornerOffset = Vector2.zero,
			texCenter,
			deltaPivot = Vector2.zero;

		[HideInInspector]
		public bool held, draw;
		[HideInInspector]
		public float size, angle, tempAngle;
		[HideInInspector]
		public Rect placement;
	}

	public EmulatedUiButton ButtonScaleButtons, ButtonScaleWheel;
	public GUITexture Gas, Brake, Reverse;
	public EmulatedSteerWheel Wheel;

	/// <summary>
	/// Mirrors the last SetActivity state and gates click handling in Update.
	/// </summary>
	private bool actionState;

	void Start()
	{
		loadInterface ();
		// loadInterface turns Wheel.draw on, and this call clears it again so the screen starts
		// hidden.
		SetActivity (false);
	}

	public void SetActivity (bool state)
	{
		// Sizes are recomputed before showing, so settings changed elsewhere apply.
		if (state)
			updateInterface ();

		ButtonScaleButtons.Visible (state);
		ButtonScaleWheel.Visible (state);

		Reverse.enabled = Brake.enabled = Gas.enabled = Wheel.draw = actionState = state;
	}

	// Update is called once per frame
	void Update ()
	{
		if (actionState && Input.GetMouseButtonUp(0))
		{
			if (ButtonScaleButtons.Graphic.HitTest (Input.mousePosition))
			{
				// Each outer zone is 30% of the width: with width 200 px, 0..60 px decrements,
				// 140..200 px increments, and the middle does nothing.
				float increase = ButtonScaleButtons.Graphic.pixelInset.width * 0.3f;
				// Turns the viewport position into the rect's lower-left pixel corner, in the same
				// y-up space as Input.mousePosition; e.g. x 0.5 on a 1000 px screen with width 200
				// gives 400.
				Rect r = new Rect (
					               axisToPixel (ButtonScaleButtons.Graphic.transform.position.x,
					            Screen.width,
					            ButtonScaleButtons.Graphic.pixelInset.width * 0.5f),
					               axisToPixel (ButtonScaleButtons.Graphic.transform.position.y,
					            Screen.height,
					            ButtonScaleButtons.Graphic.pixelInset.height * 0.5f),
					               ButtonScaleButtons.Graphic.pixelInset.width,
					               ButtonScaleButtons.Graphic.pixelInset.height);
				Rect
					m = new Rect (r.x, r.y, increase, r.height),
					p = new Rect (r.x + (r.width - increase), r.y, increase, r.height);
				if (m.Contains (Input.mousePosition))
				{
					IO.Settings.ControlButtonSize--;
				}
				else if (p.Contains (Input.mousePosition))
				{
					IO.Settings.ControlButtonSize++;
				}

				// Label shows the sign for positive steps: 3 gives "+3", -2 gives "-2", 0 gives
				// "0".
				ButtonScaleButtons.TextMsgReplace (IO.Settings.ControlButtonSize > 0 ? "+" + IO.Settings.ControlButtonSize : IO.Settings.ControlButtonSize.ToString ());
			}
			if (ButtonScaleWheel.Graphic.HitTest (Input.mousePosition))
			{
				float increase = ButtonScaleWheel.Graphic.pixelInset.width * 0.3f;
				Rect r = new Rect (
					axisToPixel (ButtonScaleWheel.Graphic.transform.position.x,
					             Screen.width,
					             ButtonScaleWheel.Graphic.pixelInset.width * 0.5f),
					axisToPixel (ButtonScaleWheel.Graphic.transform.position.y,
					             Screen.height,
					             ButtonScaleWheel.Graphic.pixelInset.height * 0.5f),
					ButtonScaleWheel.Graphic.pixelInset.width,
					ButtonScaleWheel.Graphic.pixelInset.height);
				Rect
				m = new Rect (r.x, r.y, increase, r.height),
				p = new Rect (r.x + (r.width - increase), r.y, increase, r.height);
				if (m.Contains (Input.mousePosition))
				{
					IO.Settings.ControlWheelSize--;
				}
				else if (p.Contains (Input.mousePosition))
				{
					IO.Settings.ControlWheelSize++;
				}

				ButtonScaleWheel.TextMsgReplace (IO.Settings.ControlWheelSize > 0 ? "+" + IO.Settings.ControlWheelSize : IO.Settings.ControlWheelSize.ToString ());
			}
			// Runs after any mouse release while active, whether or not a size changed.
			updateInterface (); // button size will just be refreshed after a change, otherwise -> lag
		}
	}

	private void updateInterface ()
	{
		Vector2 s = new Vector2 (Screen.width, Screen.height);
		float x = IO.Settings.SizeMul; // preload as it is accessed multiple times
		// Example: SizeMul 1 and size +2 give 112 + 6 * 2 = 124 px; SizeMul 1.5 and size -1 give
		// 168 - 9 = 159 px. The inset is centred on the transform position.
		int dBtn = Mathf.FloorToInt(112f * x) + (Mathf.FloorToInt(6f * x) * IO.Settings.ControlButtonSize);
		Rect defBtn = new Rect (-(dBtn * 0.5f), -(dBtn * 0.5f), dBtn, dBtn);
		Gas.pixelInset = Brake.pixelInset = Reverse.pixelInset = defBtn;

		Wheel.size = Mathf.FloorToInt(240f * x) + (Mathf.FloorToInt(6f * x) * IO.Settings.ControlWheelSize);
		// With y down, the top edge is the screen height minus the size minus the offset, which
		// keeps the bottom edge cornerOffset.y above the screen bottom; texCenter flips y back to
		// screen-up coordinates.
		Wheel.placement = new Rect (Wheel.cornerOffset.x, s.y - Wheel.size - Wheel.cornerOffset.y, Wheel.size, Wheel.size);
		Wheel.texCenter = new Vector2 (Wheel.placement.x + Wheel.placement.width * 0.5f, s.y - Wheel.placement.y - Wheel.placement.height * 0.5f);
	}

	private void OnGUI ()
	{
		if (Wheel.draw)
		{
			Matrix4x4 oldMat = GUI.matrix;
			// Rotates by -angle about the wheel's centre plus deltaPivot; restoring GUI.matrix
			// afterwards keeps other OnGUI drawing unrotated.
			GUIUtility.RotateAroundPivot (-Wheel.angle, Wheel.placement.center + Wheel.deltaPivot);
			GUI.DrawTexture (Wheel.placement, Wheel.texture);
			GUI.matrix = oldMat; // reuse old matrix
		}
	}

	private void loadInterface ()
	{
		ButtonScaleButtons.TextMsgReplace (IO.Settings.ControlButtonSize > 0 ? "+" + IO.Settings.ControlButtonSize : IO.Settings.ControlButtonSize.ToString ());
		ButtonScaleWheel.TextMsgReplace (IO.Settings.ControlWheelSize > 0 ? "+" + IO.Settings.ControlWheelSize : IO.Settings.ControlWheelSize.ToString ());

		// load real button sizes
		float x = IO.Settings.SizeMul; // preload as it is accessed multiple times
		int dBtn = Mathf.FloorToInt(112f * x) + (Mathf.FloorToInt(6f * x) * IO.Settings.ControlButtonSize);
		Rect defBtn = new Rect (-(dBtn * 0.5f), -(dBtn * 0.5f), dBtn, dBtn);
		Gas.pixelInset = Brake.pixelInset = Reverse.pixelInset = defBtn;

		// "streeringwheel" setup
		Wheel.size = Mathf.FloorToInt(240f * x) + (Mathf.FloorToInt(6f * x) * IO.Settings.ControlWheelSize);
		// The only place cornerOffset is set, which updateInterface relies on later.
		Wheel.cornerOffset = new Vector2 (Mathf.FloorToInt(25f * x), Mathf.FloorToInt(25f * x));
		Wheel.held = false;
		Wheel.placement = new Rect (Wheel.cornerOffset.x, Screen.height - Wheel.size - Wheel.cornerOffset.y, Wheel.size, Wheel.size);
		Wheel.texCenter = new Vector2 (Wheel.placement.x + Wheel.placement.width * 0.5f, Screen.height - Wheel.placement.y - Wheel.placement.height * 0.5f);
		Wheel.draw = true;
	}

	private float axisToPixel (float relativePlacement, float screenAxisSize, float halfTexSize)
	{
		return (screenAxisSize * relativePlacement) - halfTexSize;
	}
}
