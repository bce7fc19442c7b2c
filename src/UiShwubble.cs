/*
 * Slides a transform along world x or y between StartPosition and TargetPosition over
 * TravelDuration seconds using coroutines. Start can take the target from the current position
 * and, with AnimateLocal, shifts both ends by the parent's position. It then snaps to
 * StartPosition and may begin moving in. A call made while moving stores only its direction, and a
 * single waiting coroutine replays the last one afterwards. FinalPos becomes true only when a move
 * toward TargetPosition has finished.
 */
using UnityEngine;
using System.Collections;

public class UiShwubble : MonoBehaviour {

	public enum ShwubbleAxis {
		Horizontal,
		Vertical
	}
	public ShwubbleAxis AlongAxis = ShwubbleAxis.Horizontal;
	
	public bool OffsetOnce;
	private bool useOffset;
	public float StartingOffset;
	public bool AnimateLocal;
	public bool DestroyOnTarget;

	public float StartPosition = 0.1f;

	public bool ActualPositionIsTarget = true;
	public float TargetPosition = 0.5f;
	public float TravelDuration = 1f;
	public bool AutomaticStart = true;
	[HideInInspector] public bool FinalPos;

	private bool isShwubbling;
	private bool queueOrderDir;
	private bool queued;

	private Transform my;
	
	// Use this for initialization
	void Start () {

		my = transform;

		// AVOID NEGATIVE TimeValues OR TRAVELDURATION == 0
		TravelDuration = Mathf.Clamp(TravelDuration, 0.001f, 10f);

		useOffset = StartingOffset > 0f;

		if (ActualPositionIsTarget) {
			TargetPosition = AlongAxis == ShwubbleAxis.Horizontal ? my.position.x : my.position.y;
		}

		// AnimateLocal adds the parent's position on the chosen axis to both ends, or 0 without a
		// parent. Example: parent x 2 and StartPosition 0.1 give 2.1.
		if (AnimateLocal) {
			float locOffset = AlongAxis == ShwubbleAxis.Horizontal
				? (transform.parent ? transform.parent.position.x : 0f)
				: (transform.parent ? transform.parent.position.y : 0f);
			StartPosition += locOffset;
			TargetPosition += locOffset;
		}

		if (AlongAxis == ShwubbleAxis.Horizontal) {
			transform.position = new Vector3(StartPosition, my.position.y, my.position.z);
		}
		else {
			transform.position = new Vector3(my.position.x, StartPosition, my.position.z);
		}

		if (DestroyOnTarget || AutomaticStart) {
			StartCoroutine(shwubble(StartPosition, TargetPosition, true));
		}
	}

	public void shwubbleIn () {
		FinalPos = false;
		if (!isShwubbling) {
			// A direct request starts from wherever the object now stands, so a half-finished
			// earlier move causes no jump.
			float from = AlongAxis == ShwubbleAxis.Horizontal ? transform.position.x : transform.position.y;
			StartCoroutine(shwubble(from, TargetPosition, true));
		}
		else {
			queueOrderDir = true;
			if (!queued) StartCoroutine(queueLastOrder());
		}
	}

	public void shwubbleOut () {
		FinalPos = false;
		if (!isShwubbling) {
			float from = AlongAxis == ShwubbleAxis.Horizontal ? transform.position.x : transform.position.y;
			StartCoroutine(shwubble(from, StartPosition, false));
		}
		else {
			queueOrderDir = false;
			if (!queued) StartCoroutine(queueLastOrder());
		}
	}

	private IEnumerator queueLastOrder () {
		queued = true;
		while (isShwubbling) yield return new WaitForEndOfFrame();
		if (queueOrderDir) {
			// A queued request starts from the full StartPosition or TargetPosition, not from the
			// current position.
			StartCoroutine(shwubble(StartPosition, TargetPosition, true));
		}
		else {
			StartCoroutine(shwubble(TargetPosition, StartPosition, false));
		}
		queued = false;
	}

	private IEnumerator shwubble (float from, float to, bool toFinalPos) {

		isShwubbling = true;

		if (useOffset) yield return new WaitForSeconds(StartingOffset);
		
		float timeStamp = Time.time;
		float lerp = 0f;
		while (lerp < 1f) {
			// Example: TravelDuration 0.5 with 0.1 s elapsed gives lerp 0.2, so a 0.1→0.5 move
			// sits at 0.18; Mathf.Lerp clamps past 1 and the exact end is set after the loop.
			lerp = (Time.time-timeStamp) / TravelDuration;
			if (AlongAxis == ShwubbleAxis.Horizontal) {
				transform.position = new Vector3(Mathf.Lerp(from, to, lerp), my.position.y, my.position.z);
			}
			else {
				transform.position = new Vector3(my.position.x, Mathf.Lerp(from, to, lerp), my.position.z);
			}
			yield return new WaitForEndOfFrame();
		}
		if (AlongAxis == ShwubbleAxis.Horizontal) {
			transform.position = new Vector3(to, my.position.y, my.position.z);
		}
		else {
			transform.position = new Vector3(my.position.x, to, my.position.z);
		}

		if (useOffset && OffsetOnce) {
			useOffset = false;
		}

		// FinalPos records which way the finished move went; shwubbleIn and shwubbleOut clear it
		// as soon as a new move is requested.
		FinalPos = toFinalPos;
		isShwubbling = false;

		// Only a move toward TargetPosition destroys the object; outward moves leave it in place.
		if (DestroyOnTarget && toFinalPos) Destroy(gameObject);
	}
}
