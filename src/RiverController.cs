/*
 * Scrolls the renderer's main texture horizontally at flowingSpeed units per second, using a
 * per-object material instance taken in Start.
 */
using UnityEngine;

public class RiverController : MonoBehaviour {
	private Material myMat;
	public float flowingSpeed=-.4f;

	private void Start () {
		myMat=renderer.material;
	}

	private void Update () {
		// The offset is recomputed from Time.time, not accumulated; at -0.4 it reaches -4 after 10
		// seconds.
		myMat.mainTextureOffset=new Vector2(Time.time*flowingSpeed, 0);
	}
}
