/*
 * Gives every object in LightMapUser the same renderer lightmap index at start.
 */
using UnityEngine;

public class SegmentController : MonoBehaviour {
	public int LightMapIndex;
	public GameObject[] LightMapUser;
	// Use this for initialization
	void Start () {
		for (int i=0;i<LightMapUser.Length;i++){
			LightMapUser[i].renderer.lightmapIndex=LightMapIndex;
		}
	}
}
