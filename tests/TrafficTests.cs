using System.Linq;
using UnityEngine;
using Xunit;
using Contact = NpcSimpleController.ContactCollection;
using Gear = NpcCarController.GearTask;
using Order = NpcWaypoint.ArrivalOrders;

/// <summary>J22: traffic in the mission scenes, as the program runs it, and the rules it rests on.</summary>
public class TrafficTests
{
	static GameObject Npc { get { return GameObject.Find("npc_car"); } }
	static NpcSimpleController Driver { get { return Npc.GetComponent<NpcSimpleController>(); } }
	static NpcWaypoint Waypoint(int i) { return GameObject.Find("traffic_waypoints/wp_" + i).GetComponent<NpcWaypoint>(); }

	/// <summary>A mission in tilt steering; the player drives into the starter zone and stops.</summary>
	static Play Started()
	{
		var p = MissionTests.Level("Carpark_Common", "_io_set_Input=1");
		Assert.DoesNotContain("npc_", p.Do("wait 4"));
		Assert.Contains("+ sound npc_start_engine", p.Do("hold throttle 1.5"));
		Assert.Contains("+ sound npc_idle", p.Do("hold brake 1"));
		return p;
	}

	/// <summary>Puts the player's car against the NPC's side, moving into it.</summary>
	static void Bump()
	{
		var car = GameObject.Find("Player/Car");
		car.transform.rotation = Quaternion.LookRotation(-Npc.transform.right);
		car.transform.position = Npc.transform.position + Npc.transform.right * 3;
		car.rigidbody.velocity = -Npc.transform.right * 4;
	}

	[Fact]
	public void TheNpcStartsInItsZoneDrivesItsWaypointsReactsToTheContactAndTheLawCarsSirenCycles()
	{
		var p = Started();
		Assert.Equal("npc_lo_col_b_x48", GameObject.Find("parked_wheel_RR").renderer.sharedMaterial.mainTexture.name);
		string log = p.Do("wait 4");
		foreach (var e in new[] { "- sound npc_start_engine", "+ light npc_blinker_left" }) Assert.Contains(e, log);
		log = p.Do("wait 4");
		foreach (var e in new[] { "+ sound npc_transmission", "+ light npc_reverse_lights" }) Assert.Contains(e, log);
		p.Do("wait 4");
		Assert.Equal(NpcSimpleController.TaskCollection.Hold, Driver.task);
		Assert.InRange((Npc.transform.position - Waypoint(3).transform.position).magnitude, 0, Waypoint(3).collectRange);
		log = p.Do("tilt -0.3 0 -1", "hold throttle 2.5", "tilt 0 0 -1", "hold throttle 1");
		foreach (var e in new[] { "- sound npc_idle", "+ sound npc_stop_engine", "+ sound snd_crash_slow" }) Assert.Contains(e, log);
		log = p.Do("wait 1");
		foreach (var e in new[] { "- light npc_headlights", "+ light npc_blinker_left", "+ light npc_blinker_right" }) Assert.Contains(e, log);

		p = MissionTests.Level("Carpark_Law", "_io_LC=5");
		Assert.Contains("+ texture sirenButton", p.Do("wait 4"));
		Assert.Contains("+ light siren_light_A", p.Do("key 1", "step 1"));
		Assert.Contains("+ sound siren_slow", p.Do("key 1", "step 1"));
		Assert.Contains("+ sound siren_fast", p.Do("tap sirenButton", "step 1"));
		log = p.Do("tap sirenButton", "step 1");
		foreach (var e in new[] { "- sound siren_fast", "- light siren_light_A", "+ sound siren_off" }) Assert.Contains(e, log);
	}

	[Fact]
	public void WaypointsAreTakenInOrderWithTheSpeedLimitsOfTheLastOneReachedAndLoopBack()
	{
		var p = Started();
		// a reverse leg from the first waypoint back to the second, put behind it; then round again
		Waypoint(1).OnArrival = Order.ReverseNext;
		Waypoint(1).maxReverseKmh = 6;
		Waypoint(2).transform.position = new Vector3(-9, 0, 6);
		Waypoint(2).OnArrival = Order.FinishForwardLoop;
		float top = 0;
		for (int i = 0; i < 30; i++) { p.Do("wait 0.1"); top = Mathf.Max(top, Driver.currentKmh); }
		Assert.InRange(top, 17, 20.5f);
		// the switch to reverse is asked each frame in range, yet it targets the waypoint after the one reached
		p.Do("wait 2");
		Assert.Equal((NpcSimpleController.TaskCollection.DriveRvs, 1), (Driver.task, Driver.targetedWaypoint));
		Assert.InRange(Driver.currentKmh, 5.5f, 7);
		p.Do("wait 4");
		Assert.Equal((NpcSimpleController.TaskCollection.DriveFwd, 0), (Driver.task, Driver.targetedWaypoint));
	}

	[Fact]
	public void FinishingParksInNeutralMakesTheCarStaticOrRemovesItWithItsWaypoints()
	{
		foreach (var order in new[] { Order.FinishPark, Order.FinishMakeStatic, Order.FinishDestory })
		{
			var p = Started();
			Waypoint(3).OnArrival = order;
			var npc = Npc;
			Assert.Contains("+ sound npc_stop_engine", p.Do("wait 10"));
			string log = p.Do("wait 3");
			Assert.Equal(order == Order.FinishMakeStatic, log.Contains("[NpcSimpleController]: npc_car said cya..."));
			if (order == Order.FinishPark) Assert.Equal(1, npc.GetComponent<Drivetrain>().gear);
			if (order == Order.FinishMakeStatic) Assert.Null(npc.GetComponent<Rigidbody>());
			Assert.Equal(order == Order.FinishDestory, !npc && !GameObject.Find("traffic_waypoints"));
		}
	}

	[Fact]
	public void GearTasksStepTowardsTheirGearThenGiveWayToTheAutomatic()
	{
		var p = MissionTests.Level("Carpark_Common");
		var cc = Npc.GetComponent<NpcCarController>(); var d = Npc.GetComponent<Drivetrain>();
		foreach (var (from, task, to, after) in new[] { (2, Gear.Neutral, 1, Gear.Automatic), (0, Gear.Neutral, 1, Gear.Automatic), (0, Gear.Drive, 2, Gear.Automatic) })
		{
			d.gear = from; cc.gearTask = task;
			p.Do("step 3");
			Assert.Equal((to, after), (d.gear, cc.gearTask));
		}
	}

	[Fact]
	public void ThePlayersContactHoldsParksMakesStaticRemovesOrIsIgnoredAndOnlyTheBlinkReactionsFlashTheHazards()
	{
		foreach (var reaction in new[] { Contact.Hold, Contact.HoldBlink, Contact.Park, Contact.MakeStatic, Contact.Destory, Contact.Ignore })
		{
			var p = Started();
			var npc = Npc; var driver = Driver; var snd = npc.GetComponent<NpcCarSound>();
			driver.onContact = reaction;
			p.Do("wait 4.5");
			Bump();
			string log = p.Do("wait 1");
			Assert.True(driver.contacted);
			Assert.Equal(reaction != Contact.Hold && reaction != Contact.HoldBlink && reaction != Contact.Ignore, log.Contains("+ sound npc_stop_engine"));
			var at = npc.transform.position;
			log += p.Do("wait 1.5");
			Assert.Equal(reaction == Contact.Ignore, (npc.transform.position - at).magnitude > 1);
			Assert.Equal(reaction == Contact.HoldBlink, log.Contains("light npc_blinker_right"));
			if (reaction == Contact.Park) Assert.Equal(NpcCarSound.EngineState.Off, snd.engineState);
			Assert.Equal(reaction == Contact.MakeStatic, !npc.GetComponent<NpcSimpleController>() && npc);
			Assert.Equal(reaction == Contact.Destory, !npc);
		}
	}

	[Fact]
	public void TheParkedNpcsSkinFollowsTheQualityAndLowMemoryTakesTheLowSetA()
	{
		foreach (var (quality, lram, tex, mat) in new[] { (0, 0, "npc_lo_col_b_x48", "NPC_low"), (3, 0, "npc_hi_col_b_x24", "NPC_high"), (3, 1, "npc_lo_col_a_x48", "NPC_low") })
		{
			MissionTests.Level("Carpark_Common", "_io_set_Quality=" + quality, "sysLRAM=" + lram);
			var mats = new[] { "parked_chassis", "parked_wheel_FL", "parked_wheel_RR" }.Select(n => GameObject.Find(n).renderer.sharedMaterial).Distinct().ToList();
			Assert.Single(mats);
			Assert.Equal((tex, mat), (mats[0].mainTexture.name, mats[0].name));
		}
	}

	[Fact]
	public void TheSirenStartsOffSilentlyItsButtonHidesWhilePausedAndKeyAndButtonShareOneCycle()
	{
		var p = MissionTests.Level("Carpark_Law", "_io_LC=5");
		string log = p.Do("wait 4");
		Assert.DoesNotContain("siren_off", log);
		Assert.Contains("- texture sirenButton", p.Do("key P"));
		Assert.Contains("+ texture sirenButton", p.Do("tap Continue", "wait 1"));
		log = p.Do("tap sirenButton", "step 1", "key 1", "step 1", "key 1", "step 1");
		Assert.DoesNotContain("siren_off", log);
		Assert.Equal(PoliceSiren.Mode.Fast, GameObject.Find("Player/Car/siren").GetComponent<PoliceSiren>().mode);
	}
}
