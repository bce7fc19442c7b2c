/*
 * Writes the level time into this object's GUIText: minutes, seconds and milliseconds while
 * running, a waiting text before start, and rounded seconds afterwards.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class ShowTime : MonoBehaviour {
	private LevelController lc;
	private string prefix;
	private float totalTime;
	
	private void Start () {
		lc=GameObject.Find("_logic").GetComponent<LevelController>();
		// The scene name and mission number are appended to every running and finished line.
		prefix=" ["+Application.loadedLevelName+"] [Mission: "+IO.State.LoadMission+"]";
	}
	
	private void Update () {
		if (lc.levelHasStarted && !lc.levelHasFinished) {
			// Time counts from startTimeOffset, not from scene load.
			totalTime=Time.timeSinceLevelLoad-lc.startTimeOffset;
			// For totalTime 75.25 this shows "1min 15sec 250ms".
			guiText.text=System.TimeSpan.FromSeconds(totalTime).Minutes.ToString()+"min "+System.TimeSpan.FromSeconds(totalTime).Seconds.ToString()+"sec "+System.TimeSpan.FromSeconds(totalTime).Milliseconds.ToString()+"ms"+prefix;
		} else if (!lc.levelHasStarted && !lc.levelHasFinished){
			guiText.text="-> waiting <-";
		} else {
			// totalTime stops updating at finish, so the last running value is shown rounded.
			guiText.text="Time in Seconds: "+Mathf.Round(totalTime)+"sec @"+prefix;
		}
	}
}
