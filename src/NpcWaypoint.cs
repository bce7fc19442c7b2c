/*
 * Holds a waypoint's settings for an NPC: an arrival order, forward and reverse limits in km/h, a
 * collect range, a wait time and a hidden ID that starts at -1.
 */
using UnityEngine;

public class NpcWaypoint : MonoBehaviour {

	public enum ArrivalOrders {
		ForwardNext,
		ReverseNext,
		WaitBeforeForward,
		WaitBlinkLeftFwd,
		WaitBlinkRightFwd,
		WaitBeforeReverse,
		FinishForwardLoop,
		FinishReverseLoop,
		FinishHold,
		FinishPark,
		FinishMakeStatic,
		FinishDestory,
	}

	public NpcSimpleController Npc;
	public ArrivalOrders OnArrival;
	public float maxKmh = 30f;
	public float maxReverseKmh = 15f;
	public float collectRange = 3f;
	[HideInInspector] public int autoID = -1;
	public float WaitTime = 3f;
	
}
