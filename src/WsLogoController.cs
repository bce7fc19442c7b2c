/*
 * Animates a logo in time with an audio clip. Each frame, the icon and glow scale by elapsed time
 * plus the audio loudness from GetAudioData, and the effects and lettering fade by the same
 * values. The done flag becomes true half a second after the clip's length has passed, and
 * TeaserController polls it to leave the screen.
 */
using UnityEngine;

public class WsLogoController : MonoBehaviour
{
	public GUITexture Icon;
	public GUITexture Glow;
	public GUITexture FxA;
	public GUITexture FxB;
	public GUITexture TypeA;
	public GUITexture TypeB;
	public Color GlowColA;
	public Color GlowColB;
	public AudioSource Audio;

	[HideInInspector] public bool done;

	private float tOffset;
	private float tTotal = 1f;

	private Rect orig;
	private Rect origG;
	private Rect origFxB;
	private GetAudioData aData;

	/// <summary>
	/// The original insets are kept so each frame scales from them, rather than compounding the
	/// previous frame's size.
	/// </summary>
	void Start()
	{
		aData = Audio.GetComponent<GetAudioData>();
		tTotal = Audio.clip.length;
		orig = Icon.pixelInset;
		origG = Glow.pixelInset;
		origFxB = FxB.pixelInset;
		tOffset = Time.time;
	}

	void Update()
	{
		float f = Mathf.Lerp(0, 1f, Time.time - tOffset); // GrowLogoEffect
		float t = Mathf.Lerp(0, 0.5f, Time.time - 0.5f); // TypeAlphaB
		// s ranges from 0 to 2. For example, one second in with rmsValue 0.3, s is 1.3, so the
		// glow is 30% of the way toward GlowColB and FxA and FxB have alpha 0.3.
		float s = Mathf.Clamp(f + aData.rmsValue, 0f, 2f);

		Icon.pixelInset = new Rect(orig.x * s, orig.y * s, orig.width * s, orig.height * s);
		Glow.pixelInset = new Rect(origG.x * s, origG.y * s, origG.width * s, origG.height * s);
		FxB.pixelInset = new Rect(origFxB.x, origFxB.y * (aData.rmsValue * 4f + 0.5f), origFxB.width, origFxB.height * (aData.rmsValue * 4f + 0.5f));
		Glow.color = Color.Lerp(GlowColA, GlowColB, s-1);
		FxA.color = FxB.color = new Color(0.5f, 0.5f, 0.5f, s-1);
		TypeA.color = TypeB.color = new Color(0.5f, 0.5f, 0.5f, t - aData.rmsValue * 0.75f);

		done = Time.time - tOffset >= tTotal + 0.5f;
	}
}
