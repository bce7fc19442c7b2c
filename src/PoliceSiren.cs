/*
 * Runs a police car siren with four modes: Off, Mute, Slow and Fast. Key 1 or a tap on the HUD
 * button cycles through them. Update changes the mode, and sirenMode applies it to lights,
 * animation and sounds only when it differs from lastmode. The HUD button's visibility follows the
 * pause dialog and level state read from LevelController.
 */
using UnityEngine;

public class PoliceSiren : MonoBehaviour {
	public enum Mode { Off, Mute, Slow, Fast	}
	public Mode mode;
	public Mode lastmode;
	public AudioSource Off,Slow,Fast;
	public Transform LightA,LightB;
	public Transform Cam;
	public Animation aniControl;
	public HudElement Button;
	private LevelController lc;
	/// <summary>
	/// Lets the very first Off stop the sound instead of playing it.
	/// </summary>
	private bool startup=true;

	private void Start () {
		// Calling this while startup is true only silences Off and clears the flag; later switches
		// to Off play that sound.
		sirenMode(Mode.Off);
		lastmode=mode=Mode.Off;
		Off.mute=Fast.mute=Slow.mute=false;
		lc=GameObject.Find("_logic").GetComponent<LevelController>();
	}

	private void Update () {
		// The lights copy the camera rotation every frame while they are on.
		if (mode!=Mode.Off){
			align();
		}
		if (mode!=lastmode){
			sirenMode(mode);
			lastmode=mode;
		}
		
		if (Input.GetKeyUp(KeyCode.Alpha1) || 
			(Input.GetMouseButtonUp(0) && Button.guiTexture.HitTest(Input.mousePosition))
		){
			switch (mode) {
			case Mode.Off:
				mode=Mode.Mute;
				break;
			case Mode.Mute:
				mode=Mode.Slow;
				break;
			case Mode.Slow:
				mode=Mode.Fast;
				break;
			case Mode.Fast:
				mode=Mode.Off;
				break;
			}
		}

		// Active/Deactive hud element
		if (lc.PauseDialog.active){
			// The button is hidden at once while paused and fades back in only after the level has
			// started.
			Button.blendInstant(false);
		} else {
			if (!Button.isVisible && lc.levelHasStarted){
				Button.blend(true);
			}
		}
		// Finishing the level hides the button even when the pause branch would show it.
		if (lc.levelHasFinished && Button.isVisible){
			Button.blendInstant(false);
		}
	}

	private void align () {
		Quaternion LightAngle=Quaternion.Euler(Cam.eulerAngles.x, Cam.eulerAngles.y, Cam.eulerAngles.z);
		LightA.transform.rotation=LightB.transform.rotation=LightAngle;
	}

	private void sirenMode (Mode setMode) {
		switch (setMode) {
		case Mode.Off:
			aniControl.Stop();
			LightB.renderer.enabled=LightA.renderer.enabled=false;
			if (!startup){
				Off.Play();
			} else {
				Off.Stop();
				startup=false;
			}
			Slow.Stop();
			Fast.Stop();
			break;
		case Mode.Mute:
			LightB.renderer.enabled=LightA.renderer.enabled=true;
			// Mute runs the same slow light animation as Slow but stops every sound.
			aniControl.Play("police_siren_slow");
			Off.Stop();
			Slow.Stop();
			Fast.Stop();
			break;
		case Mode.Slow:
			LightB.renderer.enabled=LightA.renderer.enabled=true;
			aniControl.Play("police_siren_slow");
			Off.Stop();
			Slow.Play();
			Fast.Stop();
			break;
		case Mode.Fast:
			LightB.renderer.enabled=LightA.renderer.enabled=true;
			aniControl.Play("police_siren_fast");
			Off.Stop();
			Slow.Stop();
			Fast.Play();
			break;
		}
	}
}
