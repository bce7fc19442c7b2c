/*
 * Sets startNow once anything enters the trigger; NpcSimpleController polls it to start its
 * engine.
 */
using UnityEngine;

public class NpcStarterZone : MonoBehaviour {

	[HideInInspector] public bool startNow;

	void OnTriggerEnter()
	{
		if (!startNow) startNow = true;
	}
}
