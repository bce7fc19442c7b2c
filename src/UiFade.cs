/*
 * Fades a GUIText or GUITexture color between StartingColor and TargetColor over TravelDuration
 * seconds using coroutines. Start can take the target from the element's current color, snaps to
 * StartingColor and may begin a fade-in. FadeIn and FadeOut start at once if no fade is running.
 * Otherwise they keep only the latest direction, and one waiting coroutine replays it when the
 * running fade ends. colorIsShwubbling is the shared flag that makes sure only one fade runs at a
 * time.
 */
using UnityEngine;
using System.Collections;

public class UiFade : MonoBehaviour {
	
	public bool OffsetOnce;
	private bool useOffset;
	public float StartingOffset;
	public bool DestroyOnTarget;
	public bool DestroyCompletely;
	public bool FadeEqualActive;
	private bool isText;
	public Color StartingColor = Color.clear;
	public bool UseAcutalColorAsTarget = true;
	public Color TargetColor = Color.grey;
	public float TravelDuration = 1f;
	public bool AutomaticStart = true;

	private bool colorIsShwubbling;
	private bool queueOrderDir;
	private bool queued;

	void Start () {

		isText = GetComponent<GUIText>() != null;
		// With neither component present, the script removes itself.
		if (GetComponent<GUIText>() == null && GetComponent<GUITexture>() == null) {
			Destroy(this);
		}

		// AVOID NEGATIVE TimeValues OR TRAVELDURATION == 0
		TravelDuration = Mathf.Clamp(TravelDuration, 0.001f, 10f);

		// A zero or negative StartingOffset turns the delay off entirely.
		useOffset = StartingOffset > 0f;

		if (UseAcutalColorAsTarget) {
			TargetColor = isText ? guiText.color : guiTexture.color;
		}

		if (isText) {
			guiText.color = StartingColor;
		}
		else {
			guiTexture.color = StartingColor;
		}

		// DestroyOnTarget and DestroyCompletely force the first fade-in even with AutomaticStart
		// off, since destruction only happens when a fade finishes.
		if (DestroyOnTarget || AutomaticStart || DestroyCompletely) {
			StartCoroutine(shwubbleColor(StartingColor, TargetColor, true));
		}
	}

	public void HideImmediate () {
		
		if (isText) {
			guiText.color = StartingColor;
		}
		else {
			guiTexture.color = StartingColor;
		}
	}

	public void FadeIn () {
		if (!colorIsShwubbling) {
			StartCoroutine(shwubbleColor(StartingColor, TargetColor, true));
		}
		else {
			queueOrderDir = true;
			// Repeated calls during a fade only overwrite queueOrderDir, so the single queued
			// coroutine carries out the last request.
			if (!queued) StartCoroutine(queueLastOrder());
		}
	}

	public void FadeOut () {
		if (!colorIsShwubbling) {
			StartCoroutine(shwubbleColor(TargetColor, StartingColor, false));
		}
		else {
			queueOrderDir = false;
			if (!queued) StartCoroutine(queueLastOrder());
		}
	}

	private IEnumerator queueLastOrder () {
		queued = true;
		while (colorIsShwubbling) yield return new WaitForEndOfFrame();
		if (queueOrderDir) {
			StartCoroutine(shwubbleColor(StartingColor, TargetColor, true));
		}
		else {
			StartCoroutine(shwubbleColor(TargetColor, StartingColor, false));
		}
		queued = false;
	}

	private IEnumerator shwubbleColor (Color from, Color to, bool state) {

		colorIsShwubbling = true;

		// The delay runs with colorIsShwubbling already true, so calls made during it are queued
		// as well.
		if (useOffset) yield return new WaitForSeconds(StartingOffset);

		if (isText) {
			// Enabling happens before a fade-in starts, but disabling waits until a fade-out has
			// reached its end color.
			if (FadeEqualActive && state)
				guiText.enabled = state;
		}
		else {
			if (FadeEqualActive && state)
				guiTexture.enabled = state;
		}
		
		float timeStamp = Time.time;
		float lerp = 0f;
		while (lerp < 1f) {
			// Example: TravelDuration 2 with 0.5 s elapsed gives lerp 0.25; Color.Lerp clamps
			// values past 1, and the color is set exactly to 'to' after the loop.
			lerp = (Time.time-timeStamp) / TravelDuration;
			if (isText) {
				guiText.color = Color.Lerp(from, to, lerp);
			}
			else {
				guiTexture.color = Color.Lerp(from, to, lerp);
			}
			yield return new WaitForEndOfFrame();
		}

		if (isText) {
			guiText.color = to;
			if (FadeEqualActive)
				guiText.enabled = state;
		}
		else {
			guiTexture.color = to;
			if (FadeEqualActive)
				guiTexture.enabled = state;
		}

		// With OffsetOnce, only the first fade waits for the offset.
		if (useOffset && OffsetOnce) {
			useOffset = false;
		}

		colorIsShwubbling = false;
		if (DestroyCompletely) {
			Destroy(gameObject);
		}
		if (DestroyOnTarget) {
			Destroy(this);
		}
	}
}
