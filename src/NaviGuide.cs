/*
 * Drives an on-screen guidance overlay from a single public state value, which parking zones and
 * this component's own timers and heading check write. Update fades in the GUITexture for the
 * current state, hides and resets the others, and counts down the timed states so they fall back
 * to Next or Invisible. It also plays a sound when the state changes to an audible one. OnGUI
 * draws a spinning circle for Wait and Cleared, and for Next an arrow turned by the yaw difference
 * between the camera and the direction to the level's arrow marker. Start must run first, since it
 * loads the textures, finds the camera and creates the helper transform that deviationAngle aims.
 */
using UnityEngine;
using System.Collections;

public class NaviGuide : MonoBehaviour
{
	public GuideStateCollection state;
	/// <summary>
	/// Last state that played a sound; comparing it with state in Update makes each audible change
	/// play once. It is only updated for states other than Invisible and Cleared, so Next, then
	/// Invisible, then Next again does not replay the change sound.
	/// </summary>
	private GuideStateCollection lastState;
	public GuideElementCollection GuideElement;
	public AudioSource feedback;
	public AudioSource audWait;

	/// <summary>
	/// Shared fade factor, clamped to 0..1 each frame, for whichever texture is showing; hiding a
	/// texture resets it to 0 so the next one fades in from clear. OnGUI also scales the circle
	/// colour by it.
	/// </summary>
	private float lerp;
	private Texture2D circle;
	private Texture2D arrow;
	private Rect circlePos;
	/// <summary>
	/// navPoint is a child of the chassis whose yaw deviationAngle turns toward the arrow marker;
	/// eye is the player camera.
	/// </summary>
	private Transform navPoint, eye;
	private LevelController lcontrol;
	private Color defaultColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

	/// <summary>
	/// Budgets are reduced by twice deltaTime, so Cleared lasts about 1 s, Next about 4 s and uTurn
	/// about 3 s of real time; each is reset when its texture is hidden.
	/// </summary>
	private float maxClearedTime = 2f, maxNextTime = 8f, maxTurnTime = 6f;
	
	[System.Serializable]
	public class GuideElementCollection
	{
		public GUITexture Cleared;
		public GUITexture Match;
		public GUITexture Next;
		public GUITexture uTurn;
		public GUITexture Wait;
		public Color ClearedCol = new Color(0.212f, 0.573f, 0.11f, 1f);
		public Color WaitCol = new Color(0.295f, 0.58f, 1f, 0.941f);
		public float CircleSpeed = 40f;
		public string CircleTexNameLD;
		public string CircleTexNameHD;
		public string ArrowTexNameLD;
		public string ArrowTexNameHD;
	}
	
	public enum GuideStateCollection
	{
		Invisible,
		uTurn,
		Match,
		Wait,
		Cleared,
		Finished,
		Next
	}
	
	void Start()
	{
		circle = Resources.Load("Interface/" + (IO.Settings.IsHD ? GuideElement.CircleTexNameHD : GuideElement.CircleTexNameLD)) as Texture2D;
		arrow = Resources.Load("Interface/" + (IO.Settings.IsHD ? GuideElement.ArrowTexNameHD : GuideElement.ArrowTexNameLD)) as Texture2D;
		// Centres the texture horizontally, with its centre 54% of the screen height up from the
		// bottom: at 1920x1080 with a 256 px texture, x = 832 and y = 1080 - 583.2 - 128 = 368.8.
		circlePos = new Rect(Screen.width * 0.5f - circle.width * 0.5f, Screen.height - (Screen.height * 0.54f) - circle.height * 0.5f, circle.width, circle.height);
		lcontrol = GetComponent<LevelController>();
		eye = GameObject.Find("Player/cam").transform;
		GameObject navp = new GameObject("navPoint");
		navPoint = navp.transform;
		// Zero local offset and rotation put navPoint at the chassis origin, so LookAt measures
		// the bearing from the car itself.
		navPoint.transform.parent = lcontrol.chassie;
		navPoint.localPosition = Vector3.zero;
		navPoint.localRotation = Quaternion.identity;
		hideImmediate();
		StartCoroutine(leadFirst());
	}
	
	/// <summary>
	/// Forces the arrow on shortly after the level loads; volume is lowered for this first cue only.
	/// </summary>
	IEnumerator leadFirst()
	{
		// Keeps the configured volume so it can be restored once the quieter first cue has played.
		float volume = feedback.volume;
		feedback.volume = 0.15f;
		yield return new WaitForSeconds(4.1f);
		state = GuideStateCollection.Next;
		// Gives Update a frame to react to the new state and start the cue before its playback is
		// polled.
		yield return null;
		while (feedback.isPlaying) {yield return null;}
		feedback.volume = volume;
	}
	
	void Update()
	{
		lerp = Mathf.Clamp01(lerp);
		// True when the heading is off by more than 70 degrees either way; each deviationAngle
		// call re-aims navPoint.
		bool warnDir = ((deviationAngle() > 70f || deviationAngle() < -70f));
		// Each block below enables and fades in its texture while state matches, and otherwise
		// hides it once, resets lerp and, for timed states, refills the budget.
		if (state == GuideStateCollection.Match)
		{
			GuideElement.Match.enabled = true;
			GuideElement.Match.color = Color.Lerp(Color.clear, defaultColor, lerp += Time.deltaTime * 2f);
		} else
		if (GuideElement.Match.enabled)
		{
			GuideElement.Match.enabled = false;
			GuideElement.Match.color = Color.clear;
			lerp = 0f;
		}
		if (state == GuideStateCollection.Wait)
		{
			GuideElement.Wait.enabled = true;
			GuideElement.Wait.color = Color.Lerp(Color.clear, defaultColor, lerp += Time.deltaTime * 2f);
		} else
		if (GuideElement.Wait.enabled)
		{
			GuideElement.Wait.enabled = false;
			GuideElement.Wait.color = Color.clear;
			lerp = 0f;
		}
		if (state == GuideStateCollection.Cleared)
		{
			float delta = Time.deltaTime * 2f;
			GuideElement.Cleared.enabled = true;
			GuideElement.Cleared.color = Color.Lerp(Color.clear, defaultColor, lerp += delta);
			maxClearedTime -= delta;
			if (maxClearedTime <= 0f)
			{
				state = GuideStateCollection.Next;
			}
		} else
		if (GuideElement.Cleared.enabled)
		{
			GuideElement.Cleared.enabled = false;
			GuideElement.Cleared.color = Color.clear;
			lerp = 0f;
			maxClearedTime = 2f;
		}
		if (state == GuideStateCollection.Next)
		{
			float delta = Time.deltaTime * 2f;
			GuideElement.Next.enabled = true;
			GuideElement.Next.color = Color.Lerp(Color.clear, defaultColor, lerp += delta);
			maxNextTime -= delta;
			// Next only expires while the heading is within 70 degrees, so the arrow stays up
			// while the player faces the wrong way.
			if (maxNextTime <= 0f && !warnDir)
			{
				state = GuideStateCollection.Invisible;
			}
		} else
		if (GuideElement.Next.enabled)
		{
			GuideElement.Next.enabled = false;
			GuideElement.Next.color = Color.clear;
			lerp = 0f;
			maxNextTime = 8f;
		}
		if (state == GuideStateCollection.uTurn)
		{
			float delta = Time.deltaTime * 2f;
			GuideElement.uTurn.enabled = true;
			GuideElement.uTurn.color = Color.Lerp(Color.clear, defaultColor, lerp += delta);
			maxTurnTime -= delta;
			if (maxTurnTime <= 0f)
			{
				state = GuideStateCollection.Invisible;
			}
		} else
		if (GuideElement.uTurn.enabled)
		{
			GuideElement.uTurn.enabled = false;
			GuideElement.uTurn.color = Color.clear;
			lerp = 0f;
			maxTurnTime = 6f;
		}
		
		#region ForceFeedback
		// Once the level runs, a wrong heading while the guide is hidden brings the arrow back
		// with a sound.
		if (lcontrol.levelHasStarted && warnDir && state != GuideStateCollection.Next && state == GuideStateCollection.Invisible)
		{
			state = GuideStateCollection.Next;
			feedback.Play();
		}
		// Before start and after finish the guide is forced hidden every frame, overriding what
		// any other component wrote.
		if (lcontrol.levelHasFinished || !lcontrol.levelHasStarted)
		{
			state = GuideStateCollection.Invisible;
		}
		if (lastState != state)
		{
			// Invisible and Cleared are silent; Wait uses audWait and every other state uses
			// feedback.
			if (state != GuideStateCollection.Invisible && state != GuideStateCollection.Cleared)
			{
				if (state == GuideStateCollection.Wait)
				{
					audWait.Play();
				} else
				{
					feedback.Play();
				}
				lastState = state;
			}
		}
		#endregion
	}
	
	void OnGUI()
	{
		if (!lcontrol.levelHasFinished && lcontrol.showHud)
		{
			if (state == GuideStateCollection.Wait || state == GuideStateCollection.Cleared)
			{
				// Saves the GUI matrix so the rotation applies to this one draw and is undone
				// afterwards.
				Matrix4x4 guiMat = GUI.matrix;
				// Spins the circle CircleSpeed degrees per second about its centre.
				GUIUtility.RotateAroundPivot(Time.time * GuideElement.CircleSpeed, circlePos.center);
				switch (state)
				{
				case GuideStateCollection.Wait:
					if (GUI.color != GuideElement.WaitCol)
					{
						// Multiplying by lerp fades colour and alpha in step with the texture
						// fade.
						GUI.color = GuideElement.WaitCol * lerp;
					}
					break;
				case GuideStateCollection.Cleared:
					if (GUI.color != GuideElement.ClearedCol)
					{
						GUI.color = GuideElement.ClearedCol * lerp;
					}
					break;
				default:
					if (GUI.color != Color.white)
					{
						GUI.color = Color.white;
					}
					break;
				}
				GUI.DrawTexture(circlePos, circle);
				GUI.matrix = guiMat;
			} else
			if (state == GuideStateCollection.Next)
			{
				Matrix4x4 guiMat = GUI.matrix;
				// Turns the arrow by the signed deviation so it points to the marker relative to
				// where the camera faces.
				GUIUtility.RotateAroundPivot(deviationAngle(), circlePos.center);
				if (GUI.color != Color.white)
				{
					GUI.color = Color.white;
				}
				GUI.DrawTexture(circlePos, arrow);
				GUI.matrix = guiMat;
			}
		}
	}
	
	/// <summary>
	/// Aims navPoint at the marker flattened to navPoint's height, so only yaw counts, and returns
	/// the shortest signed angle from the camera yaw: camera 350 and bearing 20 give 30. It rotates
	/// navPoint as a side effect.
	/// </summary>
	float deviationAngle()
	{
		navPoint.LookAt(new Vector3(lcontrol.arrowMarker.position.x, navPoint.position.y, lcontrol.arrowMarker.position.z));
		return Mathf.DeltaAngle(eye.rotation.eulerAngles.y, navPoint.rotation.eulerAngles.y);
	}
	
	/// <summary>
	/// Resets state, lastState, every texture and lerp without fading.
	/// </summary>
	void hideImmediate()
	{
		state = lastState = GuideStateCollection.Invisible;
		GuideElement.Match.enabled = false;
		GuideElement.Match.color = Color.clear;
		GuideElement.Wait.enabled = false;
		GuideElement.Wait.color = Color.clear;
		GuideElement.Cleared.enabled = false;
		GuideElement.Cleared.color = Color.clear;
		GuideElement.Next.enabled = false;
		GuideElement.Next.color = Color.clear;
		GuideElement.uTurn.enabled = false;
		GuideElement.uTurn.color = Color.clear;
		lerp = 0f;
	}
}
