/*
 * Shows its renderer only once the level's current zone id reaches showOnID, and destroys the
 * object after the current id passes destoryOnIdCleared.
 */
using UnityEngine;

public class HintPointController : MonoBehaviour 
{
	private Renderer mesh;
	public int showOnID;
	public int destoryOnIdCleared = 20;
	private LevelController levelControl;

	void Start () 
	{
		mesh = gameObject.renderer;
		levelControl = GameObject.Find("_logic").GetComponent<LevelController>();
		
		int zoneID = levelControl.currentZoneID;
		mesh.enabled = zoneID >= showOnID ? true : false;
	}
	
	void Update ()
	{
		int zoneID = levelControl.currentZoneID;
		mesh.enabled = zoneID >= showOnID ? true : false;
		
		if(zoneID > destoryOnIdCleared)
		{
			Destroy(gameObject);
		}
	}
}
