/*
 * Sizes a full-width placeholder bar for ads, using a height chosen by screen size class, and
 * labels it with its size in pixels. The transform's scale is set to zero, so the GUITexture's
 * pixelInset alone sets the rectangle on screen.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class TempAdController : MonoBehaviour
{
	public int HeightAt800x480 = 48;
	public int HeightAt1280x800 = 66;
	public int HeightAt1920x1080 = 100;
	public Font infoFont;

	private GUITexture myTex;

	void Start()
	{
		transform.localScale = new Vector3(0,0,1);
		transform.position = new Vector3(0,0,100);
		myTex = guiTexture;

		int adSize;

		// The size classes ld, md and hd pick the matching height. Any other value falls back to
		// the 800x480 height.
		switch(IO.Settings.SizeMode()) {
			case "ld":
				adSize = HeightAt800x480;
				break;
			case "md":
				adSize = HeightAt1280x800;
				break;
			case "hd":
				adSize = HeightAt1920x1080;
				break;
			default:
				adSize = HeightAt800x480;
				break;
		}

		myTex.pixelInset = new Rect(0,0, Screen.width, adSize);

		GUIText adInfo = new GameObject("adInfo").AddComponent<GUIText>();
		adInfo.transform.parent = transform;
		adInfo.transform.localPosition = new Vector3(0,0,101);
		// The font size is half the bar height; for example, a 66 px bar gives size 33.
		adInfo.fontSize = Mathf.RoundToInt(adSize * 0.5f);
		adInfo.alignment = TextAlignment.Left;
		adInfo.anchor = TextAnchor.LowerLeft;
		adInfo.font = infoFont;
		adInfo.text = "Ad-Size in width*height: " + myTex.pixelInset.width + "px X " + myTex.pixelInset.height + "px";
	}
}
