/*
 * Fetches an ad image and shows it as a GUITexture, placed according to one of four modes. When
 * nothing is displayed, Update starts loadImages. That coroutine reads an image name from the aa
 * URL, then either uses the ad cache or downloads aar plus that name, and passes the texture to
 * createAdField. A 6 second wait at the end allows a failed attempt to be repeated. Once the ad is
 * shown, the first click is logged under laa and opens the link chosen by the GsSBL preference.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class wsSuperAd : MonoBehaviour
{
	/// <summary>
	/// Smart aligns the ad at this object. SmartRefAlign places it next to ReferenceField and
	/// copies that field's colour. Legacy puts it near the top centre. TextureOnly just keeps the
	/// texture in deliveredTexture without showing it.
	/// </summary>
	public enum SuperAdModes
	{
		Smart,
		SmartRefAlign,
		Legacy,
		TextureOnly
	}

	public enum AlignModes {
		Left,
		Right,
		Center,
		TopCenter,
		TopLeft,
		TopRight,
		BottomCenter,
		BottomLeft,
		BottomRight
	}

	public SuperAdModes AdMode = SuperAdModes.SmartRefAlign;
	public AlignModes Alignment = AlignModes.Center;

	public string laa; // <- local ad-action ID
	public string aa = string.Empty;
	public string aar = string.Empty;

	public GUITexture ReferenceField;

	[HideInInspector] public Texture2D deliveredTexture;
	[HideInInspector] public GUITexture displayTex;

	private bool loading;
	private bool swapNow;
	private bool clicked;
	private string deliveredMsg = string.Empty;
	private int useBackLink;

	public GUIText adlog;

	void Start()
	{
		// Corrects settings that later steps can't honour: SmartRefAlign needs a ReferenceField,
		// and Legacy is forced to TopCenter.
		if(AdMode == SuperAdModes.SmartRefAlign && !ReferenceField) {
			AdMode = SuperAdModes.Smart;
			Debug.LogError("[wsSuperAd]: You try to align the ad, but the ReferenceField is empty.");
		}

		if(AdMode == SuperAdModes.Legacy && Alignment != AlignModes.TopCenter) {
			Alignment = AlignModes.TopCenter;
			Debug.LogWarning("[wsSuperAd]: Legacy ad can only be aligned to top center.");
		}
		useBackLink = PlayerPrefs.GetInt("GsSBL");
	}

	void Update()
	{
		if(displayTex) {
			if(AdMode == SuperAdModes.SmartRefAlign) {
				displayTex.color = ReferenceField.color;
			}

			// clicked is never reset here, so only the first release over the ad opens a link.
			if(!clicked && Input.GetMouseButtonUp(0) && displayTex.HitTest(Input.mousePosition)) {
				clicked = true;
				IO.LogActionCall(laa, ActionName.AdImage);
				switch(useBackLink) {
					case 0:
						Application.OpenURL("https://play.google.com/store/apps/developer?id=Sample+Games");
						break;
					case 1:
						Application.OpenURL("http://slideme.org/user/samplegames");
						break;
					case 2:
						Application.OpenURL("http://www.samplegames.example");
						break;
					default:
						Application.OpenURL("http://www.samplegames.example");
						break;
				}

			}
		} else {
			// In TextureOnly mode, a set deliveredTexture stops further loads even though no
			// GUITexture remains.
			if (!loading && displayTex == null && deliveredTexture == null
			) {
				loading = true;
				StartCoroutine(loadImages());
			}
		}
	}

	private IEnumerator loadImages()
	{
		WWW data = new WWW(aa);
		yield return data;

		if(string.IsNullOrEmpty(data.error)) {
			var imgUrl = data.text;

			if (!string.IsNullOrEmpty(imgUrl)) {
				Texture2D cached = IO.FromAdCache(imgUrl);
				// A cached texture narrower than 100 px counts as a cache miss, so the image is
				// downloaded again.
				if(cached.width < 100) {
					WWW aTex = new WWW(aar + imgUrl);
					yield return aTex;
					
					if(aTex.isDone && aTex.texture) {
						createAdField(aTex.texture);
						IO.ToAdCache(aTex);
					}
				} else {
					createAdField(cached);
				}
				cached = null;
			} 
		} 
		
		yield return new WaitForSeconds(6f);
		loading = false;
	}

	private void createAdField(Texture tex)
	{
		var f = new GameObject("sField");
		f.transform.parent = transform;
		// A zero scale lets pixelInset set the ad's on-screen size in pixels.
		f.transform.localScale = new Vector3(0,0,1);
		displayTex = f.AddComponent<GUITexture>().guiTexture;
		displayTex.texture = tex;

		switch(AdMode) {
			case SuperAdModes.Smart:
				displayTex.transform.localPosition = Vector3.zero;
				displayTex.pixelInset = getAlignedRect(tex.width, tex.height);
				break;
			case SuperAdModes.SmartRefAlign:
				displayTex.transform.position = ReferenceField.transform.position;
				displayTex.pixelInset = getAttachedRect(tex.width, tex.height, ReferenceField.pixelInset);
				break;
			case SuperAdModes.TextureOnly:
				Destroy(displayTex.gameObject);
				deliveredTexture = (Texture2D)tex;
				break;
			case SuperAdModes.Legacy:
				displayTex.transform.localPosition = new Vector3(0.5f, 0.95f, 1);
				displayTex.pixelInset = getAlignedRect(tex.width,tex.height);
				break;
		}
	}

	/// <summary>
	/// Places the ad to the left of the reference position (x = -w), with its top edge 2 px below
	/// attachTo.y. For example, a 430x215 image in ld becomes 200x100 at (-200, attachTo.y - 102).
	/// In hd and any other mode the size is unchanged.
	/// </summary>
	private Rect getAttachedRect(float w, float h, Rect attachTo)
	{
		switch(IO.Settings.SizeMode()) {
			case "ld":
				w = Mathf.Round(w / 2.15f);
				h = Mathf.Round(h / 2.15f);
				break;
			case "md":
				w = Mathf.Round((w / 2.15f) * 1.6f);
				h = Mathf.Round((h / 2.15f) * 1.6f);
				break;
		}

		return new Rect(-w, attachTo.y + -(h + 2), w, h);
	}

	/// <summary>
	/// Scales the size the same way as getAttachedRect, then offsets the rect so the chosen edge or
	/// centre sits on the object's position. For example, Center with a scaled 200x100 gives (-100,
	/// -50, 200, 100).
	/// </summary>
	private Rect getAlignedRect(float w, float h)
	{
		// *1.6 : 1280 to 800
		// ~*2.15 : 1920 to 800
		float ww = (IO.Settings.SizeMode() == "ld")? Mathf.Round(w / 2.15f) : (IO.Settings.SizeMode() == "md")? Mathf.Round((w / 2.15f) * 1.6f) : w;
		float hh = (IO.Settings.SizeMode() == "ld")? Mathf.Round(h / 2.15f) : (IO.Settings.SizeMode() == "md")? Mathf.Round((h / 2.15f) * 1.6f) : h;
		float xx = 0f;
		float yy = 0f;
		
		switch(Alignment) {
			case AlignModes.Left:
				xx = 0f;
				yy = -(hh * 0.5f);
				break;
			case AlignModes.Right:
				xx = -ww;
				yy = -(hh * 0.5f);
				break;
			case AlignModes.Center:
				xx = -(ww * 0.5f);
				yy = -(hh * 0.5f);
				break;
			case AlignModes.TopCenter:
				xx = -(ww * 0.5f);
				yy = -(hh);
				break;
			case AlignModes.BottomCenter:
				xx = -(ww * 0.5f);
				yy = 0f;
				break;
			case AlignModes.TopRight:
				xx = -ww;
				yy = -hh;
				break;
			case AlignModes.TopLeft:
				xx = 0f;
				yy = -hh;
				break;
			case AlignModes.BottomRight:
				xx = -ww;
				yy = 0f;
				break;
			case AlignModes.BottomLeft:
				xx = 0f;
				yy = 0f;
				break;
			default:
				xx = -(ww * 0.5f);
				yy = -(hh * 0.5f);
				break;
		}

		return new Rect(xx, yy, ww, hh);
	}
}
