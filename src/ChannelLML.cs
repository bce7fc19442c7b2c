/*
 * A component whose Awake has no body, so it adds no behaviour of its own.
 */
using UnityEngine;

public class ChannelLML : MonoBehaviour {
	private void Awake () {
	}
}
