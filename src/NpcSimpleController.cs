/*
 * Drives an NPC car along NpcWaypoint children of WaypointGroup by writing gas, brake, steer and
 * gear requests into NpcCarController while NpcCarSound reports the engine running. Each frame
 * Update runs the current task, refreshes speed and distance, then checks whether the targeted
 * waypoint is within its collect range and applies its arrival order. An arrival order can switch
 * task after a delay, wait, blink, loop back to waypoint 0 or end the route. An NpcStarterZone
 * trigger starts the engine, and a collision with an object whose root is named "Player" runs the
 * contact reaction once. Coroutines share task, targetedWaypoint, waiting and ended with Update.
 */
using UnityEngine;
using System.Collections;

public class NpcSimpleController : MonoBehaviour
{
	
	/// <summary>
	/// Per-car driving limits; maxKmh and maxReverseKmh are overwritten by each waypoint collected.
	/// </summary>
	[System.Serializable] public class Directive
	{
		public float maxKmh = 150;
		public float maxReverseKmh = 25;
		public float maxThrottle = 0.8f;
		public float fwdRvsSwitchTime = 1;
		public float speedAngleRatio = 1.05f;
	}

	public enum ContactCollection
	{
		Hold = 0,
		HoldBlink = 1,
		Park = 2,
		ParkBlink = 3,
		MakeStatic = 4,
		Destory = 5,
		Ignore = 6
	}

	public enum TaskCollection
	{
		DriveFwd = 0,
		DriveRvs = 1,
		Hold = 2,
		Park = 3
	}
	
	public Transform WaypointGroup;
	/// <summary>
	/// Filled at Start from WaypointGroup's children in hierarchy order, so route order is the
	/// order in the hierarchy.
	/// </summary>
	public NpcWaypoint[] waypoints;
	public NpcStarterZone startingTrigger;

	private Transform myChassie;
	/// <summary>
	/// A child "navi" transform that deviationAngle turns toward the target and uses to measure
	/// direction.
	/// </summary>
	private Transform navi;

	private Drivetrain drivetrain;
	private NpcCarController ccontrol;
	private NpcCarSound scontrol;
	private NpcLightFx lcontrol;
	
	public TaskCollection task;
	public ContactCollection onContact;
	
	public Directive directives;

	/// <summary>
	/// wpDistCurrent is refreshed every frame, while wpDistTotal and wpDeltaTotal are set only at
	/// Start.
	/// </summary>
	[HideInInspector] public float wpDistCurrent;
	[HideInInspector] public float wpDistTotal;
	[HideInInspector] public float wpDeltaTotal;
	[HideInInspector] public float currentKmh;
	[HideInInspector] public float wantedSteer;
	[HideInInspector] public int targetedWaypoint = 0;
	/// <summary>
	/// Set by OnCollisionEnter and also read by NpcLightFx to switch to its hazard branch.
	/// </summary>
	[HideInInspector] public bool contacted = false;
	[HideInInspector] public bool startedByTrigger = false;
	/// <summary>
	/// Stops the Park task from calling park() every frame on a car already shut down.
	/// </summary>
	bool alreadyPark = false;
	/// <summary>
	/// True while a wpWait runs, so the arrival order does not start another on each frame the car
	/// stays in range.
	/// </summary>
	bool waiting = false;
	/// <summary>
	/// Once set, waypoints are no longer collected.
	/// </summary>
	bool ended = false;
	bool contactExecuted = false;
	
	public bool showDebug = false;
	private GUIText outText;

	// Use this for initialization
	void Start ()
	{			
		myChassie = transform;
		navi = transform.FindChild("navi");
		drivetrain = GetComponent<Drivetrain>();
		ccontrol = GetComponent<NpcCarController>();
		scontrol = GetComponent<NpcCarSound>();
		lcontrol = GetComponent<NpcLightFx>();

		waypoints = WaypointGroup.GetComponentsInChildren<NpcWaypoint>();
		for (int a = 0; a < waypoints.Length; a++)
		{
			// autoID equals the array index, so a waypoint's successor is autoID + 1.
			waypoints[a].autoID = a;
		}

		if (showDebug)
			outText = GameObject.Find("outText").GetComponent<GUIText>();

		// A car placed with its engine off starts as already parked so a Park task does not shut
		// it down again, until its trigger starts it.
		alreadyPark = scontrol.engineState == NpcCarSound.EngineState.Off;
		
		// staticVars and dynamicVars fill the distances before steering, which reads
		// wpDistCurrent.
		staticVars();
		dynamicVars();
		steering();
	}
	
	// Update is called once per frame
	void Update ()
	{		
		// Start from NpcStarterZone
		if (startingTrigger.startNow && !startedByTrigger)
		{
			// Starts the engine and requests the Drive gear; startedByTrigger makes this happen
			// once.
			scontrol.ignate = true;
			ccontrol.gearTask = NpcCarController.GearTask.Drive;
			startedByTrigger = true;
			alreadyPark = false;
		}

		if (scontrol.engineState == NpcCarSound.EngineState.Run)
		{
			switch (task)
			{
				case TaskCollection.DriveFwd: 		driveFwd();	break;
				case TaskCollection.DriveRvs: 		driveRvs();	break;
				case TaskCollection.Hold: 			hold();		break;
				case TaskCollection.Park: 			if (!alreadyPark) park();		break;
			}
		}
		else
		{
			// With the engine not running, the brake is held fully on.
			ccontrol.overrideBrake = 1.0f;
		}

		 // Runs after the task, so the task works from the previous frame's speed and distance.
		 dynamicVars();
		 if (!ended) cycleWaypoints();

		// Contact reaction runs once and, unless it is Ignore, also ends waypoint cycling.
		if (contacted && !contactExecuted)
		{
			contactExecuted = true;
			if (onContact != ContactCollection.Ignore) ended = true;
			switch (onContact)
			{
				// StopAllCoroutines stops only this component's coroutines, such as pending
				// wpContinue or wpWait, so they cannot overwrite Hold; blinkOverride runs on
				// lcontrol and is not stopped.
				case ContactCollection.Hold: 		StopAllCoroutines(); task = TaskCollection.Hold;	break;
				case ContactCollection.HoldBlink: 	StopAllCoroutines(); task = TaskCollection.Hold;	break;
				case ContactCollection.Park: 		park();			break;
				case ContactCollection.ParkBlink: 	park();			break;
				case ContactCollection.MakeStatic: 	StartCoroutine(makeStatic());			break;
				case ContactCollection.Destory: 	StartCoroutine(destoryWithRelated());	break;
			}
		}

		if (showDebug) showForDebug();
	}

	void OnCollisionEnter(Collision info)
	{
		if (info.contacts.Length > 0)
		{
			// The root of the hit collider's hierarchy, so a parentless object such as the ground
			// counts as itself.
			string colliderRootName = info.contacts[0].otherCollider.transform.root.name;
			if (colliderRootName == "Player")
			{
				contacted = true;
			}
		}
	}

	float deviationAngle()
	{
		// The target is lifted to navi's height so that LookAt changes only yaw.
		Vector3 wpTarget = new Vector3(waypoints[targetedWaypoint].transform.position.x, navi.position.y, waypoints[targetedWaypoint].transform.position.z);
		navi.LookAt(wpTarget);
		// This is the signed yaw difference in -180..180, with the heading flipped in reverse so
		// the rear counts as the front. For example, a chassis at 350° with navi at 10° gives +20.
		return Mathf.DeltaAngle(task == TaskCollection.DriveFwd ? myChassie.rotation.eulerAngles.y : myChassie.rotation.eulerAngles.y - 180, navi.rotation.eulerAngles.y);
	}

	void staticVars()
	{
		wpDistTotal = Vector3.Distance(myChassie.position, waypoints[targetedWaypoint].transform.position);
		wpDeltaTotal = deviationAngle();
	}

	void dynamicVars()
	{
		currentKmh = Mathf.Abs(drivetrain.velo) * 3.6f;
		wpDistCurrent = Vector3.Distance(myChassie.position, waypoints[targetedWaypoint].transform.position);	
	}
	void steering()
	{
		// The divisor grows with distance, so far waypoints steer gently: 20° at 7 m gives 0.5,
		// and 20° at 67 m gives 0.2.
		float steerWithDistance = Mathf.Clamp(deviationAngle() / (33 + wpDistCurrent), -1, 1);
		// Gear 0 is reverse, so the steer sign is flipped there.
		ccontrol.overrideSteer = drivetrain.gear > 0 ? steerWithDistance : steerWithDistance * -1;				
	}

	void driveFwd()
	{
		steering();

		// In reverse or neutral (gear 0 or 1), the car asks for Drive and holds the brake until a
		// forward gear engages.
		if (drivetrain.gear < 2)
		{
			ccontrol.gearTask = NpcCarController.GearTask.Drive;
			ccontrol.overrideGas = 0;
			ccontrol.overrideBrake = 1;			
		}
		else
		{
			// With maxKmh 50: at 25 km/h throttle is 0.8 with no brake; at 60 km/h throttle is 0.1
			// and brake is 0.2. Throttle reaches 0 at 65 km/h.
			float driveThrottle = (1.3f - currentKmh / directives.maxKmh);
			ccontrol.overrideGas = Mathf.Clamp(driveThrottle, 0, directives.maxThrottle);
			float driveBrake = Mathf.Clamp((currentKmh / directives.maxKmh) - 1, 0, 1);
			ccontrol.overrideBrake = driveBrake;
		}
	}

	void driveRvs()
	{
		steering();

		if (drivetrain.gear == 0)
		{
			float driveThrottle = (1.3f - currentKmh / directives.maxReverseKmh);
			ccontrol.overrideGas = Mathf.Clamp(driveThrottle, 0, directives.maxThrottle);
			float driveBrake = Mathf.Clamp((currentKmh / directives.maxReverseKmh) - 1, 0, 1);
			ccontrol.overrideBrake = driveBrake;				
		}
		else
		{
			// The car must come to a stop before the gear changes; then the Reverse request is
			// made and the gear is set to 0 directly.
			if (currentKmh > 0.01f)
			{
				ccontrol.overrideGas = 0;
				ccontrol.overrideBrake = 1;					
			}
			else
			{
				ccontrol.gearTask = NpcCarController.GearTask.Reverse;
				drivetrain.gear = 0;			
			}
		}
	}

	void hold()
	{
		ccontrol.overrideGas = 0;
		ccontrol.overrideBrake = 1;
		ccontrol.overrideSteer = 0;
	}

	void park()
	{
		// Asks NpcCarSound to shut down, which NpcLightFx sees as the Stop state.
		scontrol.shutdown = true;
		ccontrol.overrideGas = 0;
		ccontrol.overrideBrake = 1;
		ccontrol.overrideSteer = 0;
		ccontrol.gearTask = NpcCarController.GearTask.Neutral;
	}

	void cycleWaypoints()
	{
		// This is checked every frame while in range, so an order repeats until the target moves
		// on.
		if (wpDistCurrent <= waypoints[targetedWaypoint].collectRange)
		{
			// Speed limits come from the waypoint as it is reached.
			directives.maxKmh = waypoints[targetedWaypoint].maxKmh;
			directives.maxReverseKmh = waypoints[targetedWaypoint].maxReverseKmh;

			switch (waypoints[targetedWaypoint].OnArrival)
			{
				case NpcWaypoint.ArrivalOrders.ForwardNext:
				{
					StartCoroutine(wpContinue(TaskCollection.DriveFwd));
					break;
				}

				case NpcWaypoint.ArrivalOrders.ReverseNext:
				{
					StartCoroutine(wpContinue(TaskCollection.DriveRvs));
					break;
				}
					
				case NpcWaypoint.ArrivalOrders.WaitBeforeForward:
				{
					if (!waiting) StartCoroutine(wpWait(true));
					break;
				}

				case NpcWaypoint.ArrivalOrders.WaitBlinkLeftFwd:
				{
					if (!waiting)
					{
						StartCoroutine(wpWait(true));
						// The blink timer runs on the light component, so its coroutine outlives
						// StopAllCoroutines here.
						lcontrol.StartCoroutine(blinkOverride(true));
					}
					break;
				}

				case NpcWaypoint.ArrivalOrders.WaitBlinkRightFwd:
				{
					if (!waiting)
					{
						StartCoroutine(wpWait(true));
						lcontrol.StartCoroutine(blinkOverride(false));
					}
					break;
				}

				case NpcWaypoint.ArrivalOrders.WaitBeforeReverse:
				{
					if (!waiting) StartCoroutine(wpWait(false));
					break;
				}

				case NpcWaypoint.ArrivalOrders.FinishForwardLoop:
				{
					if (task != TaskCollection.DriveFwd) task = TaskCollection.DriveFwd;
					// Loops back to index 0 without setting ended.
					targetedWaypoint = 0;
					break;
				}

				case NpcWaypoint.ArrivalOrders.FinishReverseLoop:
				{
					if (task != TaskCollection.DriveRvs) task = TaskCollection.DriveRvs;
					targetedWaypoint = 0;
					break;
				}
					
				case NpcWaypoint.ArrivalOrders.FinishHold:
				{
					if (task != TaskCollection.Hold) task = TaskCollection.Hold;
					ended = true;
					break;
				}
					
				case NpcWaypoint.ArrivalOrders.FinishPark:
				{
					if (task != TaskCollection.Park) task = TaskCollection.Park;
					ended = true;
					break;
				}

				case NpcWaypoint.ArrivalOrders.FinishMakeStatic:
				{
					StartCoroutine(makeStatic());
					ended = true;
					break;
				}

				case NpcWaypoint.ArrivalOrders.FinishDestory:
				{
					StartCoroutine(destoryWithRelated());
					ended = true;
					break;
				}
			}
		}	
	}
	
	IEnumerator wpContinue(TaskCollection targetTask)
	{
		// Several of these can start while the car stays in range; each captures the waypoint
		// reached, so they all advance to the same successor.
		int reached = targetedWaypoint;
		if (targetTask != task)
		{
			yield return new WaitForSeconds(directives.fwdRvsSwitchTime);
			task = targetTask;			
		}

		// The index is clamped at the last one: with 5 waypoints, reaching autoID 4 keeps the
		// target at 4.
		targetedWaypoint = Mathf.Clamp(waypoints[reached].autoID + 1, 0, waypoints.Length - 1);
	}

	IEnumerator wpWait(bool fwd)
	{
		waiting = true;
		if (task != TaskCollection.Hold) task = TaskCollection.Hold;
		// The car holds for the waypoint's WaitTime before advancing.
		yield return new WaitForSeconds(waypoints[targetedWaypoint].WaitTime);
		targetedWaypoint = Mathf.Clamp(waypoints[targetedWaypoint].autoID + 1, 0, waypoints.Length - 1);
		if (fwd)
		{			
			if (task != TaskCollection.DriveFwd) task = TaskCollection.DriveFwd;
		}
		else
		{
			if (task != TaskCollection.DriveRvs) task = TaskCollection.DriveRvs;
		}

		waiting = false;		
	}

	IEnumerator blinkOverride(bool left)
	{
		if (left)
			lcontrol.overrideBlinkLeft = true;
		else
			lcontrol.overrideBlinkRight = true;

		// Blinks for WaitTime + 3 s: a wait of 2 s gives 5 s of blinking, 3 s of it after the car
		// pulls away.
		yield return new WaitForSeconds(waypoints[targetedWaypoint].WaitTime + 3);

		lcontrol.overrideBlinkLeft = false;
		lcontrol.overrideBlinkRight = false;
	}

	IEnumerator makeStatic()
	{
		// The Park task is kept until the engine reports Off; park() runs only while alreadyPark
		// is false.
		while (scontrol.engineState != NpcCarSound.EngineState.Off)
		{
			if (task != TaskCollection.Park) task = TaskCollection.Park;
			yield return new WaitForEndOfFrame();
		}
		
		// Strips the physics, audio, control and light components, then this one, leaving a static
		// body.
		Axles axels = GetComponent<Axles>();
		foreach (Wheel w in axels.allWheels)
		{
			Destroy(w);
		}
		
		GameObject allAudios = transform.FindChild("Sfx").gameObject;		
		Destroy(scontrol);
		Destroy(allAudios);
		Destroy(ccontrol);
		Destroy(drivetrain);
		Destroy(GetComponent<CarDynamics>());
		Destroy(axels);
		Destroy(rigidbody);
		Destroy(GetComponent<NpcLightFx>());
		
		Debug.Log("[NpcSimpleController]: " + name + " said cya...");
		Destroy(this);		
	}

	IEnumerator destoryWithRelated()
	{
		// After the engine is off, destroys the waypoint group and the car's parent object, so the
		// car needs a parent.
		while (scontrol.engineState != NpcCarSound.EngineState.Off)
		{
			if (task != TaskCollection.Park) task = TaskCollection.Park;
			yield return new WaitForEndOfFrame();
		}

		Destroy(WaypointGroup.gameObject);
		Destroy(transform.parent.gameObject);
	}

	void showForDebug()
	{
		string gear = string.Empty;
		// Gear index 0 shows R, 1 shows N, and n shows n − 1, so gear 3 shows "2".
		if (drivetrain.gear == 0)
			gear = "R";
		else if (drivetrain.gear == 1)
			gear = "N";
		else
			gear = (drivetrain.gear-1).ToString();

		// Multiplying by 10, rounding and dividing by 10 gives one decimal place.
		outText.text = "Steer: " + Mathf.Round(ccontrol.steering * 10) / 10 + " [Deviation: " + Mathf.Round(deviationAngle() * 10) / 10 + "deg/s] " +
			"\nGas: " + Mathf.Round(ccontrol.throttle * 10) / 10 + " Brake: " + Mathf.Round(ccontrol.brake * 10) / 10 +
				" [currentKmh: " + Mathf.Round(currentKmh) + "kmh / " + Mathf.Round(directives.maxKmh) + "kmh allowed]" +
			"\n Gear: " + gear + " Task: [" + task.ToString() + "]";
		
		Debug.DrawRay(navi.position, navi.forward, Color.cyan);
	}	
}
