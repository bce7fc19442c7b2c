/*
 * Shows a two-button steering choice that ignores taps for the first 1.2 seconds. "Yes" stores the
 * chosen InputHud value and "skip" keeps the current one; both then load the "loader" scene.
 */
using UnityEngine;
using System.Collections;

public class CheckSteeringMenu : MonoBehaviour {
	public enum SwitchSteeringCollection { Arrows, Wheel }
	public SwitchSteeringCollection SwitchTo;
	private Rect yes;
	private Rect skip;
	private bool cd=true;

	private void Start () {
		// Input.mousePosition counts from the bottom, so both boxes span 25%–50% of screen height
		// measured upward; yes covers the right 49%, skip the left 49%.
		yes=new Rect(Screen.width*.51f, Screen.height*.25f, Screen.width*.49f, Screen.height*.25f);
		skip=new Rect(0, Screen.height*.25f, Screen.width*.49f, Screen.height*.25f);
		StartCoroutine(cooldown());
	}

	private IEnumerator cooldown () {
		cd=true;
		yield return new WaitForSeconds(1.2f);
		cd=false;
	}

	private void Update() {
		// cd stays true until cooldown finishes, dropping taps made too soon.
		if (!cd) {
			if (Input.GetMouseButtonUp(0) && yes.Contains(Input.mousePosition)){
				switch (SwitchTo) {
				case SwitchSteeringCollection.Arrows:
					// Arrows stores 2 and Wheel stores 0.
					IO.Settings.InputHud=2;
					break;
				case SwitchSteeringCollection.Wheel:
					IO.Settings.InputHud=0;
					break;
				}
				Application.LoadLevel("loader");
			}
			if (Input.GetMouseButtonUp(0) && skip.Contains(Input.mousePosition)){
				Application.LoadLevel("loader");
			}
		}
	}
}
