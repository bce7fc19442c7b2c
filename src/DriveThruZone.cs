/*
 * Marks one checkpoint in a course driven in id order, tinting it by whether its ZoneID id is the
 * LevelController's current zone, the next one, or neither. When it is current and distance drops
 * below Range, Update marks it passed, advances the level's current zone, counts down
 * zonesToComplete and starts or stops the sector timer. It then fades the tint out and destroys
 * the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(ZoneID))]
public class DriveThruZone : MonoBehaviour {
	
	public enum States { Active, Inactive, Next, Clear }
	
	public States state;
	
	public float RangeHard = 1.2f;
	public float RangeNormal = 1.7f;
	public float RangeEasy = 2.2f;
	public float Range = 0.5f;
	public bool canDisableSectorTime;
	[HideInInspector] public bool passed;
	/// <summary>
	/// Starts at 1000, so the zone cannot count as passed until distance is lowered below Range.
	/// </summary>
	[HideInInspector] public float distance = 1000;
	
	private Color activeColor = new Color(0.816f, 0.698f, 0.373f, 0.5f);
	private Color nextColor = new Color(0.627f, 0.588f, 0.471f, 0.5f);
	private Color clearedColor = new Color(0.459f, 0.702f, 0.337f, 0.5f);
	private Color inactiveColor = new Color(0.502f, 0.502f, 0.502f, 0.0f);
	
	private LevelController levelControl;
	private Transform target;
	
	private int id;

	void Start () 
	{
		levelControl = GameObject.Find("_logic").GetComponent<LevelController>();
		id = GetComponent<ZoneID>().id;
		distance = 1000;
		
		int currentDiff = IO.Settings.Difficulty;
		// Difficulty 0 picks RangeEasy, 1 picks RangeNormal and anything else picks RangeHard; the
		// clamp keeps the radius within 0.05..10.
		Range = currentDiff == 0 ? RangeEasy : currentDiff == 1 ? RangeNormal : RangeHard;
		Range = Mathf.Clamp(Range, 0.05f, 10f);
		
		if(levelControl.currentZoneID == id)
		{
			renderer.material.SetColor("_TintColor", activeColor);
		}
		else
		{
			renderer.material.SetColor("_TintColor", inactiveColor);
		}
	}
	
	void Update () 
	{
		// this is active check
		if(levelControl.currentZoneID == id && !passed && distance < Range)
		{
			passed = true;
		}
		// check if state is inactive and all other states
		else if(!passed)
		{
			// The checks run in order and later ones win, so each frame a zone ends Active if it
			// is current, Next if it is one after current, and Inactive otherwise.
			if(levelControl.currentZoneID != id && (state != States.Inactive))
			{
				state = States.Inactive;
				renderer.material.SetColor("_TintColor", inactiveColor);
			}
			if(levelControl.currentZoneID + 1 == id && state != States.Next)
			{
				state = States.Next;
				renderer.material.SetColor("_TintColor", nextColor);
			}
			if(levelControl.currentZoneID == id && (state != States.Active))
			{
				state = States.Active;
				renderer.material.SetColor("_TintColor", activeColor);
			}
		}
		
		// Setting state to Clear makes this block run once, so each zone advances the counters a
		// single time.
		if(passed && state != States.Clear)
		{
			state = States.Clear;
			renderer.material.SetColor("_TintColor", clearedColor);
			levelControl.currentZoneID++;
			levelControl.zonesToComplete--;
			ZoneID zID = GetComponent<ZoneID>();
			if(zID.sectionTimeType != ZoneID.SectionTimeType.None)
			{
				// A Start zone resets the sector offset and runs the timer with this zone's given
				// time; any other non-None type stops the timer.
				if(zID.sectionTimeType == ZoneID.SectionTimeType.Start)
				{
					levelControl.sectorTimeOffset();
					levelControl.sectorTimer.enabled = true;
					levelControl.sectorTimer.total = zID.GivenSectiontime;
				}
				else
				{
					levelControl.sectorTimer.enabled = false;
				}
			}
			
			if(canDisableSectorTime)
			{
				levelControl.sectorTimer.enabled = false;
				
				string syslang = IO.Settings.SysLang;
				switch(syslang)
				{
					case "English"	: levelControl.outHUD.SectorTime.setText(-1,levelControl.multiLangStrings[1].English, false); break;
					// A translation is used only if it is longer than one character; otherwise the
					// English string is shown.
					case "German"	: levelControl.outHUD.SectorTime.setText(-1,levelControl.multiLangStrings[1].German.Length > 1 ? levelControl.multiLangStrings[1].German : levelControl.multiLangStrings[1].English, false); break;
					case "French"	: levelControl.outHUD.SectorTime.setText(-1,levelControl.multiLangStrings[1].French.Length > 1 ? levelControl.multiLangStrings[1].French : levelControl.multiLangStrings[1].English, false); break;
					case "Russian"	: levelControl.outHUD.SectorTime.setText(-1,levelControl.multiLangStrings[1].Russian.Length > 1 ? levelControl.multiLangStrings[1].Russian : levelControl.multiLangStrings[1].English, false); break;
					default		: levelControl.outHUD.SectorTime.setText(-1,levelControl.multiLangStrings[1].English, false); break;
				}
			}

			StartCoroutine(delayedDestory());
		}
	}

	IEnumerator delayedDestory()
	{
		float lerp = 0;
		// lerp grows by 4 per second, so the loop lasts about half a second; Color.Lerp stops at
		// 1, so the fade to transparent grey finishes after a quarter second and then holds. The
		// object is destroyed 3 seconds later.
		while(lerp < 2)
		{
			lerp += Time.deltaTime*4;
			renderer.material.SetColor("_TintColor", Color.Lerp(clearedColor, new Color(0.5f,0.5f,0.5f,0), lerp));
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(3);
		Destroy(gameObject);
	}
}
