/*
 * Destroys its object on the first frame its Animation component is not playing.
 */
using UnityEngine;

public class DestroyAfterAnim : MonoBehaviour {
	private void Update () {
		if (!animation.isPlaying){
			Destroy(gameObject);
		}
	}
}
