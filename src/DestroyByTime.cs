/*
 * Destroys its object TimeBeforeDestroy seconds after Start, through a single coroutine wait.
 */
using UnityEngine;
using System.Collections;

public class DestroyByTime : MonoBehaviour {
	public float TimeBeforeDestroy=3;

	private void Start () {
		StartCoroutine(dTime());
	}

	private IEnumerator dTime () {
		yield return new WaitForSeconds(TimeBeforeDestroy);
		Destroy(gameObject);
	}
}
