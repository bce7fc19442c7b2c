/*
 * Sets up a GUIText menu label once when it starts. It picks a caption in the chosen or system
 * language, loads a font that matches the device size mode from Resources, then tints, places and
 * shows or hides the label. Captions are an array of per-language alternatives. Start shows entry
 * 0, and SwitchAltCaption later swaps to another entry using the language Start resolved, so Start
 * must have run before any SwitchAltCaption call. An empty German, French or Russian text falls
 * back to the English text of the same entry.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class MenuTextButton : MonoBehaviour
{
	[System.Serializable]
	public class CaptionProps
	{
		/// <summary>
		/// Auto defers to IO.Settings.SysLang; any other value is turned into its name with
		/// ToString and matched against the same strings in both switch statements.
		/// </summary>
		public enum UseLanguage
		{
			Auto,
			English,
			German,
			French,
			Russian,
		}
		[System.Serializable]
		public class Alts
		{
			public string English; 
			public string German;
			public string French;
			public string Russian;
		}

		public UseLanguage Language;
		/// <summary>
		/// Each element is one alternative caption: index 0 is shown in Start, the others through
		/// SwitchAltCaption.
		/// </summary>
		public Alts[] alts;
	}
	[System.Serializable]
	public class PositionProp
	{
		public float x;
		public float y;
		/// <summary>
		/// Becomes the z component of the label's local position in Start.
		/// </summary>
		public int zOrder = 1;
	}
	[System.Serializable]
	public class ShwubbleProps
	{
		public enum Side {
			Left,
			Right,
			Top,
			Bottom
		}

		public Side fromToSide;
		public float DriveSpeed;
		public float DistanceInPercent;
		public float CallOffset ;
	}

	/// <summary>
	/// Copied into button.enabled as the last step of Start, so false leaves the label hidden until
	/// other code enables it.
	/// </summary>
	public bool ShowForPlacing;
	public Color FontColor = Color.white;
	public CaptionProps caption;
	public PositionProp Position;
	/// <summary>
	/// When true, the resource named exactly FontName is loaded; when false, a _LD, _MD or _HD
	/// suffix is appended according to the size mode.
	/// </summary>
	public bool loadExplicit;
	public string FontName;
	public ShwubbleProps shwubbleParameter;
	[HideInInspector]
	public GUIText button;
	[HideInInspector]
	public bool clickable = true;

	/// <summary>
	/// Written only in Start; if SwitchAltCaption ran before that, the null string would match no
	/// case and the default English branch would be used.
	/// </summary>
	private string language;
	private static System.Collections.Generic.Dictionary<string, int> dl, dm ,dn;

	// Use this for initialization
	void Start ()
	{
		button = guiText;
		button.transform.localScale = new Vector3 (0, 0, 1); // fix a bug when 'Tournament' text scales ugly

		// Clarify Language setting
		language = caption.Language == CaptionProps.UseLanguage.Auto ? IO.Settings.SysLang : caption.Language.ToString ();

		// An empty array gets a visible placeholder and a logged warning instead of an index into
		// nothing.
		if (caption.alts.Length > 0)
		{
			switch (language)
			{
				case "English":
					button.text = caption.alts[0].English;
				break;
				case "German":
					// Example: German chosen but the German field of entry 0 is empty, so the
					// English text of entry 0 is shown.
					button.text = caption.alts[0].German.Length > 0 ? caption.alts[0].German : caption.alts[0].English;
				break;
				case "French":
					button.text = caption.alts[0].French.Length > 0 ? caption.alts[0].French : caption.alts[0].English;
				break;
				case "Russian":
					button.text = caption.alts[0].Russian.Length > 0 ? caption.alts[0].Russian : caption.alts[0].English;
				break;
				default:
					button.text = caption.alts[0].English;
				break;
			}
		}
		else
		{
			button.text = ">>!<<";
			Debug.LogWarning ("[MenuTextButton]: Empty TextField detected at: '" + this.name + "'");
		}

		// Font Loading
		Font tempFont;
		// Three branches: a suffixed load by size mode, an error when the name is missing, and a
		// load by the exact name whenever loadExplicit is set.
		if (FontName.Length > 0 && !loadExplicit)
		{
			// Size mode "md" loads "Fonts/<FontName>_MD"; any unrecognised mode falls back to the
			// _LD variant.
			switch (IO.Settings.SizeMode ())
			{
				case "ld":
					tempFont = (Font)Resources.Load ("Fonts/" + FontName + "_LD");
					button.font = tempFont;
					// The material is replaced only when the font was found, so a failed load
					// leaves the previous material, which is still tinted below.
					if (tempFont != null) button.material = tempFont.material;
				break;
				case "md":
					tempFont = (Font)Resources.Load ("Fonts/" + FontName + "_MD");
					button.font = tempFont;
					if (tempFont != null) button.material = tempFont.material;
				break;
				case "hd":
					tempFont = (Font)Resources.Load ("Fonts/" + FontName + "_HD");
					button.font = tempFont;
					if (tempFont != null) button.material = tempFont.material;
				break;
				default:
					tempFont = (Font)Resources.Load ("Fonts/" + FontName + "_LD");
					button.font = tempFont;
					if (tempFont != null) button.material = tempFont.material;
				break;
			}
			if (button.font == null)
				Debug.LogError ("[MenuTextButton]: '" + this.name + "' failed to load the font. Make sure that a font named '" + FontName + "' is present in 'Resources/Fonts'.");
		}
		else if (FontName.Length == 0 && !loadExplicit)
			Debug.LogError ("[MenuTextButton]: '" + this.name + "' is missing the 'FontName'.");
		else
		{
			tempFont = (Font)Resources.Load ("Fonts/" + FontName);
			button.font = tempFont;
			if (tempFont != null) button.material = tempFont.material;
		}

		// FontColor is applied through the material's color rather than through a text color
		// property.
		button.material.color = FontColor;
		button.pixelOffset = Vector2.zero; // button.pixeloffset is about to correct the object position relative to its origin
		button.transform.localPosition = new Vector3 (Position.x, Position.y, Position.zOrder);

		button.enabled = ShowForPlacing;
	}

	/// <summary>
	/// Example: with three alternatives, index 7 becomes 2 and -1 becomes 0.
	/// </summary>
	public void SwitchAltCaption (int index)
	{
		index = Mathf.Clamp (index, 0, caption.alts.Length - 1);
		switch (language)
		{
			case "English":
				button.text = caption.alts[index].English;
			break;
			case "German":
				button.text = caption.alts[index].German.Length > 0 ? caption.alts[index].German : caption.alts[index].English;
			break;
			case "French":
				button.text = caption.alts[index].French.Length > 0 ? caption.alts[index].French : caption.alts[index].English;
			break;
			case "Russian":
				button.text = caption.alts[index].Russian.Length > 0 ? caption.alts[index].Russian : caption.alts[index].English;
			break;
			default:
				button.text = caption.alts[index].English;
			break;
		}
	}
}
