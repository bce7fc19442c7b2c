/*
 * Opens a web page when a mouse press starts on this object's GUITexture.
 */
using UnityEngine;

public class GuideLink : MonoBehaviour {
	private void Update () {
		if (Input.GetMouseButtonDown(0) && guiTexture.HitTest(Input.mousePosition)){ 
			Application.OpenURL("https://guide.example/");
		}
	}
}
