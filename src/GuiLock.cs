/*
 * Loads an HD or LD interface texture and draws it spinning around its own centre.
 */
using UnityEngine;

public class GuiLock : MonoBehaviour {
	public string TexNameLD;
	public string TexNameHD;
	public Vector2 TexPos;
	public float speed=10;
	private Texture2D circle;
	private Rect circlePos;

	private void Start () {
		circle=(Texture2D)Resources.Load("Interface/"+(IO.Settings.IsHD ? TexNameHD : TexNameLD));
		// TexPos is a screen fraction measured from the bottom; GUI y counts from the top, hence
		// Screen.height minus the scaled y, then half the texture size to centre it.
		circlePos=new Rect(Screen.width*TexPos.x-circle.width*.5f, Screen.height-Screen.height*TexPos.y-circle.height*.5f, circle.width, circle.height);
	}

	private void OnGUI() {
		Matrix4x4 svMatrix=GUI.matrix;
		// The angle grows by speed degrees per second.
		GUIUtility.RotateAroundPivot(Time.time*speed, circlePos.center);
		GUI.DrawTexture(circlePos,circle);
		// Restoring the saved matrix keeps later GUI drawing unrotated.
		GUI.matrix=svMatrix;
	}
}
