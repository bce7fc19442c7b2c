/*
 * Sets the font of the attached GUIText once in Awake based on the screen size mode, then may
 * remove itself. Bitmap fonts load a variant whose name ends in _LD, _MD or _HD. Dynamic fonts
 * load the base name and get a pixel size of SmallestSize times a factor.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class UiTextBuilder : MonoBehaviour {
	
	[System.Serializable]
	public class LMHValues {
		public float LD;
		public float MD;
		public float HD;
	}

	public enum AdaptTypes {
		AutomaticFromLow,
		UseManualSizes
	}

	public enum AdoptSizeMode {
		Ld,
		LdHd,
		LdMdHd
	}
	public AdoptSizeMode AdoptToSize;
	
	public bool RemoveComponent = true;

	public bool IsDynamicFont;
	public float SmallestSize = 10f;
	public LMHValues SizeConversionFactor = new LMHValues() {
		LD = 1f,
		MD = 1.6f,
		HD = 2.15f
	};
	public AdaptTypes AdoptTyp;
	public LMHValues ManualSizes;

	public string SubPath;
	public string FontName;

	[HideInInspector] public GUIText element;

	// Use this for initialization
	void Awake () {

		element = guiText;
		
		string sizeTag;
		if (!IsDynamicFont) {
			switch (IO.Settings.SizeMode()) {
				case "ld":
					sizeTag = "_LD";
					break;
				case "md":
					// AdoptToSize caps the variant: md uses _MD only with LdMdHd, and hd uses _HD
					// unless the mode is Ld; unknown modes fall back to _LD.
					sizeTag = AdoptToSize == AdoptSizeMode.LdMdHd ? "_MD" : "_LD";
					break;
				case "hd":
					sizeTag = AdoptToSize == AdoptSizeMode.Ld ? "_LD" : "_HD";
					break;
				default:
					sizeTag = "_LD";
					break;
			}
		}
		else {
			sizeTag = string.Empty;
		}

		// Example: SubPath Menu, FontName Main, size mode hd with LdHd gives UI/Menu/Main_HD.
		string dataPath = "UI/"+(SubPath.Length>0 ? SubPath+"/" : string.Empty)+FontName+sizeTag;
		var fontRes = Resources.Load<Font>(dataPath);
		
		float newSize = 0f;
		if (IsDynamicFont) {
			switch (IO.Settings.SizeMode()) {
				case "ld":
					newSize = SmallestSize * SizeConversionFactor.LD;
					break;
				case "md":
					newSize = AdoptToSize == AdoptSizeMode.LdMdHd ? SmallestSize * SizeConversionFactor.MD : SmallestSize * SizeConversionFactor.LD;
					break;
				case "hd":
					// Example: SmallestSize 10 in hd with LdHd gives 21.5, which is rounded to 22
					// below.
					newSize = AdoptToSize == AdoptSizeMode.Ld ? SmallestSize * SizeConversionFactor.LD : SmallestSize * SizeConversionFactor.HD;
					break;
				default:
					newSize = SmallestSize * SizeConversionFactor.LD;
					break;
			}
		}

		element.font = fontRes;
		element.material = fontRes.material;
		// Bitmap fonts get size 0, which makes the GUIText use the font's own size.
		element.fontSize = IsDynamicFont ? Mathf.RoundToInt(newSize) : 0;

		if (RemoveComponent) Destroy(this);
	}
}
