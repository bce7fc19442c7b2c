/*
 * Places one GUITexture on screen as a HUD element, optionally with a number label, and moves it
 * between an on-screen point and an off-screen point. Start picks the texture and its pixel size
 * for HD or LD, shifts the inset so the chosen anchor corner sits at the position, and derives the
 * off-screen point and label offset from that anchor. It may also create the label child. blend
 * slides the element in or out through the fly coroutine and blendInstant jumps; the shared
 * stopBlend flag lets a jump cut a slide short. setText updates the label, and doRumble shakes and
 * tints the element.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GUITexture))]
public class HudElement : MonoBehaviour
{

	public TextureProp texture;
	public PositionProp position;

	/// <summary>
	/// Starts a slide in at the end of Start.
	/// </summary>
	public bool AutoBlendIn;
	/// <summary>
	/// Only when this is set does Start create the label that setText writes to.
	/// </summary>
	public bool enableAttachedText;
	public AttachedProp attachedText;
	public AudioSource attachedSound;

	private GUITexture myTex;
	/// <summary>
	/// Pixel inset built in Start: first centred, then shifted by the anchor.
	/// </summary>
	private Rect rect = new Rect(0f, 0f, 0f, 0f);
	/// <summary>
	/// Stays true until the first slide, which then starts from the outside point instead of the
	/// element's current spot.
	/// </summary>
	private bool init = true;

	private float customWidth;
	private float customHeight;
	/// <summary>
	/// Slide progress from 0 to 1; blend and the end of each fly reset it to 0.
	/// </summary>
	private float lerp;

	private GUIText textNode;
	private Vector2 textOffset;

	/// <summary>
	/// inside is the configured position; outside is the same point moved by outsideFactor in a
	/// direction set by the anchor.
	/// </summary>
	private Vector3 inside;
	private Vector3 outside;

	/// <summary>
	/// Set as soon as a slide starts, not when the element arrives.
	/// </summary>
	[HideInInspector]
	public bool isVisible;
	private bool stopBlend;
	private Coroutine flying;

	private bool isHD;
	/// <summary>
	/// Set while Rumble runs, so doRumble does not start a second one.
	/// </summary>
	private bool rumble;

	void Start()
	{
		isHD = IO.Settings.IsHD;
		// The offsets are overwritten in place with the HD scale of 2.15, so they must hold LD
		// values when Start runs.
		attachedText.xPixelOffset = isHD ? attachedText.xPixelOffset*2.15f : attachedText.xPixelOffset;
		attachedText.yPixelOffset = isHD ? attachedText.yPixelOffset*2.15f : attachedText.yPixelOffset;

		myTex = guiTexture;



		// With no textures assigned, the art is loaded by name from Resources/Interface
		// (RecalculateFormHD loads the HD art by name, as it shrinks it for LD below).
		if (texture.LD == null && texture.HD == null)
		{

			myTex.texture = (Texture2D)Resources.Load("Interface/" + (isHD || texture.mode == TextureProp.Modes.RecalculateFormHD ? texture.HdName : texture.LdName));

		}
		else if (texture.mode != TextureProp.Modes.RecalculateFormHD)
		{

			// If one resolution's texture is missing, the other is used.
			myTex.texture = isHD ? texture.HD : texture.LD;
			if (myTex.texture == null) myTex.texture = isHD ? texture.LD : texture.HD;

		}
		else {

			// RecalculateFormHD always starts from the HD texture and shrinks it below.
			myTex.texture = texture.HD;

		}


		switch (texture.mode)
		{
			case TextureProp.Modes.Auto:
				rect = new Rect(-myTex.texture.width / 2f, -myTex.texture.height / 2f, myTex.texture.width, myTex.texture.height);
				break;
			case TextureProp.Modes.UseCustomSizes:
				customWidth = isHD ? texture.CustomHdSizeInPx.x : texture.CustomLdSizeInPx.x;
				customHeight = isHD ? texture.CustomHdSizeInPx.y : texture.CustomLdSizeInPx.y;
				rect = new Rect(-customWidth / 2, -customHeight / 2, customWidth, customHeight);
				break;
			case TextureProp.Modes.RecalculateFormHD:
				// The LD size is the HD size divided by 2.15 and rounded; for example, 430 x 86
				// gives 200 x 40.
				customWidth = isHD ? myTex.texture.width : Mathf.Round(myTex.texture.width / 2.15f);
				customHeight = isHD ? myTex.texture.height : Mathf.Round(myTex.texture.height / 2.15f);
				rect = new Rect(-customWidth / 2, -customHeight / 2, customWidth, customHeight);
				break;
			default:
				break;
		}

		// rect starts centred as (-w/2, -h/2, w, h). Adding x to itself gives -w, which puts the
		// right edge at the position; subtracting gives 0, which puts the left edge there. y
		// likewise becomes -h for top anchors and 0 for bottom ones. For a 100 x 40 texture at
		// TopRight the inset is (-100, -40, 100, 40). textOffset points the label back to the
		// texture centre.
		switch (position.anchor)
		{
			case PositionProp.Anchor.Center:
				textOffset = new Vector2(attachedText.xPixelOffset, attachedText.yPixelOffset);
				// Left anchors leave toward -x, right anchors and Center toward +x, TopCenter
				// toward +y and BottomCenter toward -y.
				outside = new Vector3(position.x + position.outsideFactor, position.y, position.zOrder);
				break;
			case PositionProp.Anchor.TopLeft:
				rect.x -= rect.x;
				rect.y += rect.y;
				textOffset = new Vector2(rect.width*0.5f + attachedText.xPixelOffset, -(rect.height * 0.5f) + attachedText.yPixelOffset);
				outside = new Vector3(position.x - position.outsideFactor, position.y, position.zOrder);
				break;
			case PositionProp.Anchor.TopCenter:
				rect.y += rect.y;
				textOffset = new Vector2(attachedText.xPixelOffset, -(rect.height * 0.5f) + attachedText.yPixelOffset);
				outside = new Vector3(position.x, position.y + position.outsideFactor, position.zOrder);
				break;
			case PositionProp.Anchor.TopRight:
				rect.x += rect.x;
				rect.y += rect.y;
				textOffset = new Vector2(-(rect.width * 0.5f) + attachedText.xPixelOffset, -(rect.height * 0.5f) + attachedText.yPixelOffset);
				outside = new Vector3(position.x + position.outsideFactor, position.y, position.zOrder);
				break;
			case PositionProp.Anchor.BottomLeft:
				rect.x -= rect.x;
				rect.y -= rect.y;
				textOffset = new Vector2(rect.width * 0.5f + attachedText.xPixelOffset, rect.height * 0.5f + attachedText.yPixelOffset);
				outside = new Vector3(position.x - position.outsideFactor, position.y, position.zOrder);
				break;
			case PositionProp.Anchor.BottomCenter:
				rect.y -= rect.y;
				textOffset = new Vector2(attachedText.xPixelOffset, rect.height * 0.5f + attachedText.yPixelOffset);
				outside = new Vector3(position.x, position.y - position.outsideFactor, position.zOrder);
				break;
			case PositionProp.Anchor.BottomRight:
				rect.x += rect.x;
				rect.y -= rect.y;
				textOffset = new Vector2(-(rect.width * 0.5f) + attachedText.xPixelOffset, rect.height * 0.5f + attachedText.yPixelOffset);
				outside = new Vector3(position.x + position.outsideFactor, position.y, position.zOrder);
				break;
		}

		myTex.pixelInset = rect;
		myTex.transform.position = inside = new Vector3(position.x, position.y, position.zOrder);

		if (position.blendMode == PositionProp.BlendMode.DefaultOutside)
		{
			blendInstant(false);
		}

		if (enableAttachedText)
		{
			GameObject textObject = new GameObject(name + "_attachedText");
			textObject.transform.parent = transform;
			// One z unit above the texture, so the label draws in front of it.
			textObject.transform.localPosition = new Vector3(0f, 0f, position.zOrder + 1f);
			textObject.AddComponent<GUIText>();

			textNode = textObject.guiText;
			textNode.anchor = attachedText.anchor;
			textNode.alignment = TextAlignment.Center;
			textNode.pixelOffset = textOffset;

			Font font;
			switch (IO.Settings.SizeMode())
			{
				case "ld":
					font = (Font)Resources.Load("Fonts/" + attachedText.FontName + "_LD");
					break;
				case "md":
					font = (Font)Resources.Load("Fonts/" + attachedText.FontName + "_LD");
					break;
				case "hd":
					font = (Font)Resources.Load("Fonts/" + attachedText.FontName + "_HD");
					break;
				default:
					font = (Font)Resources.Load("Fonts/" + attachedText.FontName + "_LD");
					break;
			}

			textNode.font = font;
			textNode.material = font.material;
			textNode.material.color = attachedText.CustomColor;
			// Placeholder until setText runs.
			textNode.text = "empty";
		}

		isVisible = myTex.transform.position == inside;

		if (position.SafeOutside)
		{
			// After two seconds the element is moved outside, whatever its state is then.
			StartCoroutine(setSafeOutside());
		}

		if (AutoBlendIn)
		{
			blend(true);
		}

	}

	IEnumerator setSafeOutside()
	{
		yield return new WaitForSeconds(2);
		transform.position = outside;
	}


	/// <summary>
	/// An outValue of -1 shows only the suffix. With enrage set and a value below 5 (including -1),
	/// each call sets the alpha from a ping-pong between 1 and 0.5 with a 1 s period. Otherwise the
	/// colour goes back to CustomColor.
	/// </summary>
	public void setText(int outValue, string additional, bool enrage)
	{

		textNode.text = (outValue == -1 ? string.Empty : outValue.ToString()) + additional;

		if (enrage && outValue < 5)
		{
			float fader = 1f - Mathf.PingPong(Time.time, 0.5f);

			textNode.font.material.color = new Color(attachedText.CustomColor.r, attachedText.CustomColor.g, attachedText.CustomColor.b, fader);
		}
		else {

			textNode.font.material.color = attachedText.CustomColor;

		}
	}

	/// <summary>
	/// Jumps with no slide. Before Start runs, myTex is still null, so only the flags change.
	/// </summary>
	public void blendInstant(bool blendIn)
	{
		// Setting stopBlend tells a running fly loop to stop.
		stopBlend = true;
		isVisible = blendIn;
		if (myTex)
		{
			myTex.transform.position = blendIn ? inside : outside;
		}
	}

	public void blend(bool blendIn)
	{
		stopBlend = true;
		isVisible = blendIn;
		// A slide still running is stopped here, since the new one clears stopBlend at once.
		if (flying != null) StopCoroutine(flying);
		lerp = 0f;
		flying = StartCoroutine(fly(blendIn ? inside : outside,!blendIn));
	}

	/// <summary>
	/// Returns at once if the element is already at the target. Progress rises by speed per second,
	/// so at the default speed of 4 a slide takes about 0.25 s. Vector3.Lerp clamps t, so the last
	/// frame lands exactly on To. If stopBlend is set, the slide ends where it is.
	/// </summary>
	IEnumerator fly(Vector3 To, bool wait)
	{
		if (transform.position == To)
			yield break;

		Vector3 From;
		if (init)
		{
			From = outside;
			init = false;
		}
		else {
			From = transform.position;
		}

		float waitFac = position.waitTime;
		float offset = getTimeOffset();
		stopBlend = false;

		while (!stopBlend && lerp < 1f)
		{

			while (position.WaitThruBlending && waitFac > 0)
			{
				waitFac -= Time.time - offset;
				yield return new WaitForEndOfFrame();
			}


			while (!stopBlend && lerp < 1f)
			{
				lerp += Time.deltaTime * position.speed;
				myTex.transform.position = Vector3.Lerp(From, To, lerp);

				yield return new WaitForEndOfFrame();

			}


		}

		// Reset so the next slide starts from 0, even if this one was stopped early.
		lerp = 0f;

	}

	float getTimeOffset()
	{
		return Time.timeSinceLevelLoad;
	}



	/// <summary>
	/// Starts a shake only when none is running and the texture is shown; the sound plays only when
	/// requested and not already playing.
	/// </summary>
	public void doRumble(bool playAudio)
	{
		if (!rumble && guiTexture.enabled)
		{
			StartCoroutine(Rumble(transform, 0.334f));
		}
		if (playAudio && !attachedSound.isPlaying)
		{
			attachedSound.Play();
		}
	}

	/// <summary>
	/// Each frame lerps from the original position toward a random point within 0.5 of it, with t =
	/// deltaTime, so the step is small. The tint is Lerp(original, targetRumbleColor, remaining
	/// time): it starts about a third of the way to the target and eases back. Position and colour
	/// are both restored at the end.
	/// </summary>
	IEnumerator Rumble(Transform element, float duration)
	{

		rumble = true;

		element = element.transform;
		Vector3 origine = element.position;
		Color origColor = myTex.color;

		while (duration > 0f)
		{
			duration -= Time.deltaTime;
			element.position = Vector3.Lerp(origine, origine + (UnityEngine.Random.insideUnitSphere * .5f), Time.deltaTime);
			myTex.color = Color.Lerp(origColor,texture.targetRumbleColor, duration);
			yield return new WaitForEndOfFrame();
		}

		element.position = origine;
		myTex.color = origColor;

		rumble = false;

	}




	//Templates
	[System.Serializable]
	public class TextureProp
	{
		/// <summary>
		/// Auto uses the texture's own size; UseCustomSizes uses the sizes below; RecalculateFormHD
		/// uses the HD texture, shrunk by 2.15 for LD.
		/// </summary>
		public enum Modes{Auto,UseCustomSizes,RecalculateFormHD};
		public Modes mode;
		/// <summary>
		/// Names under Resources/Interface, used only when LD and HD are both unassigned.
		/// </summary>
		public string LdName;
		public string HdName;

		public Texture2D LD;
		public Texture2D HD;
		public Vector2 CustomLdSizeInPx;
		public Vector2 CustomHdSizeInPx;

		public Color targetRumbleColor = Color.gray;
	}

	[System.Serializable]
	public class PositionProp
	{
		public enum Anchor { Center, TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight }
		public Anchor anchor;

		public float x;
		public float y;

		public enum BlendMode { None, DefaultOutside, DefaultInside}
		public BlendMode blendMode;

		public bool SafeOutside;
		/// <summary>
		/// Distance, in viewport units, between the inside point and the outside point along x or
		/// y.
		/// </summary>
		public float outsideFactor;

		public int zOrder = 1;
		public bool WaitThruBlending = true;
		public float waitTime = 1f;
		/// <summary>
		/// Slide progress per second.
		/// </summary>
		public float speed = 4f;
	}

	[System.Serializable]
	public class AttachedProp
	{
		public TextAnchor anchor;
		/// <summary>
		/// Given in LD pixels; Start scales them by 2.15 for HD.
		/// </summary>
		public float xPixelOffset;
		public float yPixelOffset;
		public string FontName;
		public Color CustomColor = Color.white;
	}

}
