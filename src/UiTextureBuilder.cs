/*
 * Loads a GUITexture's image from Resources once in Awake, then sets the size and position of its
 * pixel inset. The path is built from SubPath, TexName, a resolution tag for the Low, LowHigh and
 * LowMedHigh modes, and a _DE or _EN tag when LanguageCheck is on. A missing texture falls back to
 * UI/Global/fallback. The size comes from the texture or from custom values and is rescaled by 1.6
 * or 2.15 for the Recalculate and CustomFromLd modes. It may then be replaced by screen
 * dimensions, and the anchor turns it into an offset from the object's screen point.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class UiTextureBuilder : MonoBehaviour {

	public enum Capabilities {
		Low,
		LowHigh,
		LowMedHigh,
		None,
		RecalculateFromHd,
		RecalculateFromLd,
		CustomFromLd,
		CustomFixed
	}

	public enum Anchors {
		Left,
		Right,
		Center,
		CenterTop,
		CenterBottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}

	public enum StretchMode {
		None,
		FullWidth,
		FullHeight,
		FullScreen
	}

	public Capabilities Capable = Capabilities.LowHigh;
	public Anchors AnchorAt = Anchors.CenterBottom;
	public StretchMode Stretch;

	public Vector2 CustomPxSize = Vector2.zero;
	public Vector2 CustomMdSize;
	public Vector2 CustomHdSize;

	public bool LanguageCheck = false;
	public string SubPath;
	public string TexName;

	private float pivotX;
	private float pivotY;

	[HideInInspector] public float width;
	[HideInInspector] public float height;
	[HideInInspector] public GUITexture my;

	// Use this for initialization
	void Awake () {

		my = guiTexture;

		//WHICH RES
		string resTag;
		if 
			(Capable == Capabilities.Low || 
			 Capable == Capabilities.LowHigh || 
			 Capable == Capabilities.LowMedHigh) {
			switch (IO.Settings.SizeMode()) {
				case "ld":
					resTag = "_LD";
					break;
				case "md":
					// md gets _MD only for LowMedHigh, and hd gets _HD for every mode except Low;
					// the other capabilities add no tag.
					resTag = Capable == Capabilities.LowMedHigh ? "_MD" : "_LD";
					break;
				case "hd":
					resTag = Capable == Capabilities.Low ? "_LD" : "_HD";
					break;
				default:
					resTag = "_LD";
					break;
			}
		}
		else {
			resTag = string.Empty;
		}
		
		//WHICH LANGUAGE
		string langTag;
		if (LanguageCheck) {
			// Any language other than German uses the _EN texture.
			if (IO.Settings.SysLang == "German") langTag = "_DE";
			else langTag = "_EN";
		}
		else {
			langTag = string.Empty;
		}
		
		//TEXTURE: GO FOR IT!
		string dataPath = "UI/"+(SubPath.Length>0 ? SubPath+"/" : string.Empty)+TexName+resTag+langTag;
		my.texture = Resources.Load<Texture2D>(dataPath);

		// FAIL
		if (my.texture == null) {
			Debug.LogError("[UiTextureBuilder]: <"+name+"> Could not find the texture at '"+dataPath+"'. Leave 'SubPath' blank if the texture is located at 'Resources/UI/'. Do not enter any slashes in the <TexName> field. ");
			Debug.LogWarning(name+": Using FALLBACK texture!");
			my.texture = Resources.Load<Texture2D>("UI/Global/fallback");
		}

		//CHECK RESOLUTION
		if (
			Capable == Capabilities.CustomFromLd ||
			Capable == Capabilities.CustomFixed) {
			// CustomFixed picks a set size for each mode, with CustomPxSize serving ld and unknown
			// modes; CustomFromLd takes CustomPxSize and scales it below.
			if (Capable == Capabilities.CustomFixed) {
				switch (IO.Settings.SizeMode()) {
					case "ld":
						width = CustomPxSize.x;
						height = CustomPxSize.y;
						break;
					case "md":
						width = CustomMdSize.x;
						height = CustomMdSize.y;
						break;
					case "hd":
						width = CustomHdSize.x;
						height = CustomHdSize.y;
						break;
					default:
						width = CustomPxSize.x;
						height = CustomPxSize.y;
						break;
				}
			}
			else {
				width = CustomPxSize.x;
				height = CustomPxSize.y;
			}
		}
		else {
			// The other modes take their base size from the loaded texture, which may be the
			// fallback.
			width = my.texture.width;
			height = my.texture.height;
		}
		
		// RecalculateFromHd shrinks an HD-sized texture: a width of 430 becomes 200 in ld and
		// 268.75 in md. In hd and unknown modes the size stays as it is, and no rounding is
		// applied.
		if (Capable == Capabilities.RecalculateFromHd) {
			switch (IO.Settings.SizeMode()) {
				case "ld":
					width /= 2.15f;
					height /= 2.15f;
					break;
				case "md":
					width /= 1.6f;
					height /= 1.6f;
					break;
			}
		}
		if (Capable == Capabilities.RecalculateFromLd || Capable == Capabilities.CustomFromLd) {
			switch (IO.Settings.SizeMode()) {
				case "md":
					width *= 1.6f;
					height *= 1.6f;
					break;
				case "hd":
					width *= 2.15f;
					height *= 2.15f;
					break;
			}
			// Example: CustomFromLd with 100×40 in hd gives 215×86.
			width = Mathf.RoundToInt(width);
			height = Mathf.RoundToInt(height);
		}
		
		// Stretch replaces only the listed dimensions and runs after rescaling, so the anchor
		// below works with the stretched size.
		switch (Stretch) {
			case StretchMode.FullWidth:
				width = Screen.width;
				break;
			case StretchMode.FullHeight:
				height = Screen.height;
				break;
			case StretchMode.FullScreen:
				width = Screen.width;
				height = Screen.height;
				break;
		}
		
		// The pivot is the inset's offset from the object's screen point. Example: Center with
		// 200×100 gives an inset starting at (-100, -50), which centers it on that point.
		switch (AnchorAt) {
			case Anchors.Left:
				pivotX = 0f;
				pivotY = -(height*.5f);
				break;
			case Anchors.Right:
				pivotX = -width;
				pivotY = -(height*.5f);
				break;
			case Anchors.Center:
				pivotX = -(width*.5f);
				pivotY = -(height*.5f);
				break;
			case Anchors.CenterTop:
				pivotX = -(width*.5f);
				pivotY = -height;
				break;
			case Anchors.CenterBottom:
				pivotX = -(width*.5f);
				pivotY = 0f;
				break;
			case Anchors.TopRight:
				pivotX = -width;
				pivotY = -height;
				break;
			case Anchors.TopLeft:
				pivotX = 0f;
				pivotY = -height;
				break;
			case Anchors.BottomRight:
				pivotX = -width;
				pivotY = 0f;
				break;
			case Anchors.BottomLeft:
				pivotX = 0f;
				pivotY = 0f;
				break;
			// default is bottom center
			default:
				pivotX = -(width*.5f);
				pivotY = 0f;
				break;
		}
		
		my.pixelInset = new Rect(pivotX, pivotY, width, height);
	}
}
