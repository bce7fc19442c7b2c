/*
 * Places one HUD image on screen when the object starts. It picks low- or high-detail art, builds
 * a pixel rectangle centred on the anchor point, and can mirror the horizontal position. The
 * result is handed to the required GUITexture. All of this runs once in Start from IO.Settings
 * values, and nothing recomputes it later.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class HudTexButton : MonoBehaviour
{
	public TextureProp texture;
	public PositionProp position;
	/// <summary>
	/// Alternative horizontal anchor, read only when mirroring with MirrorExtra set; its y and
	/// zOrder are not used.
	/// </summary>
	public PositionProp mirrorPos;
	public bool MirrorAblility = false;
	public bool MirrorExtra = false;

	private bool isHD;
	private GUITexture myTex;
	private Rect rect = new Rect(0, 0, 0, 0);
	private float customWidth;
	private float customHeight;

	[System.Serializable]
	public class TextureProp
	{
		public enum Modes { Auto, UseCustomSizes }
		public Modes mode;

		public string LdName;
		public string HdName;
		public Texture2D LD;
		public Texture2D HD;

		public Vector2 CustomLdSizeInPx;
		public Vector2 CustomMdSizeInPx;
		public Vector2 CustomHdSizeInPx;
	}

	[System.Serializable]
	public class PositionProp
	{
		/// <summary>
		/// Viewport fractions from 0 to 1, copied straight into the transform position.
		/// </summary>
		public float x;
		public float y;
		/// <summary>
		/// Becomes the transform's z, which sets the draw order of overlapping GUITextures.
		/// </summary>
		public int zOrder = 1;
	}

	void Start ()
	{
		isHD = IO.Settings.IsHD;
		myTex = guiTexture;

		// With neither texture assigned, art is loaded from Resources under "Interface/" by name;
		// if only one is assigned, both modes use it.
		if (texture.LD == null && texture.HD == null)
		{
			// force default mode with resource texture
			myTex.texture = (Texture2D) Resources.Load("Interface/"+ (isHD? texture.HdName : texture.LdName));
		}
		else
		{

			myTex.texture = isHD? texture.HD : texture.LD;
			if (myTex.texture == null) myTex.texture = isHD? texture.LD : texture.HD;
		}

		if (texture.mode == TextureProp.Modes.UseCustomSizes)
		{
			switch (IO.Settings.SizeMode())
			{
				case "ld" :
					customWidth = texture.CustomLdSizeInPx.x;
					customHeight = texture.CustomLdSizeInPx.y;
					break;
				case "md" :
					customWidth = texture.CustomMdSizeInPx.x;
					customHeight = texture.CustomMdSizeInPx.y;
					break; 
				case "hd" :
					customWidth = texture.CustomHdSizeInPx.x;
					customHeight = texture.CustomHdSizeInPx.y;
					break;
				default :
					customWidth = texture.CustomLdSizeInPx.x;
					customHeight = texture.CustomLdSizeInPx.y;
					break;
			}
			// Centres the rect on the anchor: a 64x32 custom size gives (-32, -16, 64, 32).
			rect = new Rect(-customWidth/2, -customHeight/2, customWidth, customHeight);
		}
		else
		{
			rect = new Rect(-myTex.texture.width/2f, -myTex.texture.height/2f, myTex.texture.width, myTex.texture.height);
		}

		// Flips across the screen centre, so x 0.1 becomes 0.9; the serialized position.x itself
		// is overwritten.
		if (MirrorAblility && IO.Settings.MirrorHud > 0)
		{
			if (!MirrorExtra)
			position.x = 1f - position.x;
			else position.x = 1f - mirrorPos.x;
		}

		myTex.pixelInset = rect;
		// A zero x/y scale makes the on-screen size come only from pixelInset, not from a fraction
		// of the screen.
		transform.localScale = new Vector3(0,0,1);
		myTex.transform.position = new Vector3(position.x, position.y, position.zOrder);
	}
}
