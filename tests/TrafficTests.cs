using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Contact = NpcSimpleController.ContactCollection;
using Gear = NpcCarController.GearTask;
using Order = NpcWaypoint.ArrivalOrders;
using Task = NpcSimpleController.TaskCollection;

/// <summary>Traffic in the mission scenes, as the program builds and runs them, and the rules it rests on.</summary>
public class TrafficTests
{
	static GameObject Npc { get { return GameObject.Find("npc_car"); } }
	static NpcSimpleController Driver { get { return Npc.GetComponent<NpcSimpleController>(); } }
	static NpcWaypoint Waypoint(int i) { return GameObject.Find("traffic_waypoints/wp_" + i).GetComponent<NpcWaypoint>(); }

	/// <summary>A mission in tilt steering; the player drives into the starter zone and stops.</summary>
	static Play Started(string scene = "Carpark_Common")
	{
		var p = MissionTests.Level(scene, "_io_set_Input=1");
		Assert.DoesNotContain("npc_", p.Do("wait 4"));
		Assert.Contains("+ sound npc_start_engine", p.Do("hold throttle 1.5"));
		Assert.Contains("+ sound npc_idle", p.Do("hold brake 1"));
		return p;
	}

	/// <summary>The NPC's speed as the screen lists it.</summary>
	static int Kmh(Play p) { return int.Parse(Regex.Match(p.Do("screen"), @"npc traffic/npc_car, (\d+) km/h").Groups[1].Value); }

	/// <summary>Drives the player's car at the NPC, steering by tilt, until they touch, then brakes; returns what the program printed from the last step on.</summary>
	static string DriveInto(Play p)
	{
		var npc = Npc; var driver = Driver;
		string log = "";
		for (int i = 0; i < 80 && !driver.contacted; i++)
		{
			var car = GameObject.Find("Player/Car").transform;
			var to = npc.transform.position - car.position;
			float steer = Mathf.Clamp(Mathf.DeltaAngle(car.eulerAngles.y, Mathf.Atan2(to.x, to.z) * Mathf.Rad2Deg) / 30, -1, 1);
			log = p.Do(FormattableString.Invariant($"tilt {steer} 0 -1"), "hold throttle 0.2");
		}
		Assert.True(driver.contacted);
		return log + p.Do("tilt 0 0 -1", "hold brake 1");
	}

	[Fact]
	public void TheNpcStartsInItsZoneDrivesItsWaypointsReactsToTheContactAndTheLawCarsSirenCycles()
	{
		var p = Started();
		Assert.Matches(@"npc traffic/npc_car, \d+ km/h at \(-9.0, 0.3, 6.\d\)", p.Do("screen"));
		string log = p.Do("wait 4");
		foreach (var e in new[] { "- sound npc_start_engine", "+ light npc_blinker_left" }) Assert.Contains(e, log);
		log = p.Do("wait 4");
		foreach (var e in new[] { "+ sound npc_transmission", "+ light npc_reverse_lights" }) Assert.Contains(e, log);
		p.Do("wait 4");
		Assert.Equal(NpcSimpleController.TaskCollection.Hold, Driver.task);
		Assert.InRange((Npc.transform.position - Waypoint(3).transform.position).magnitude, 0, Waypoint(3).collectRange);
		log = p.Do("tilt -0.3 0 -1", "hold throttle 2.5", "tilt 0 0 -1", "hold throttle 1");
		foreach (var e in new[] { "- sound npc_idle", "+ sound npc_stop_engine", "+ sound snd_crash_slow" }) Assert.Contains(e, log);
		// the lights fade while the stop sound plays and go off with it, then the hazards blink
		Assert.DoesNotContain("- light npc_headlights", p.Do("wait 1"));
		log = p.Do("wait 0.5");
		foreach (var e in new[] { "- sound npc_stop_engine", "- light npc_headlights", "+ light npc_blinker_left", "+ light npc_blinker_right" }) Assert.Contains(e, log);

		p = MissionTests.Level("Carpark_Law", "_io_LC=5");
		Assert.Contains("+ texture sirenButton", p.Do("wait 4"));
		Assert.Contains("+ light siren_light_A", p.Do("key 1", "step 1"));
		Assert.Contains("+ sound siren_slow", p.Do("key 1", "step 1"));
		Assert.Contains("+ sound siren_fast", p.Do("tap sirenButton", "step 1"));
		log = p.Do("tap sirenButton", "step 1");
		foreach (var e in new[] { "- sound siren_fast", "- light siren_light_A", "+ sound siren_off" }) Assert.Contains(e, log);
	}

	/// <summary>The NPC's task, whether it is in reverse gear, and its speed as the screen lists it, every half second for 25 s.</summary>
	static List<(Task task, bool reverse, int kmh)> Watch(Play p)
	{
		var seen = new List<(Task, bool, int)>();
		for (int i = 0; i < 50; i++) { p.Do("wait 0.5"); seen.Add((Driver.task, Npc.GetComponent<Drivetrain>().gear == 0, Kmh(p))); }
		return seen;
	}

	static IEnumerable<Task> Tasks(List<(Task task, bool reverse, int kmh)> seen) { return seen.Select(s => s.task).Where((t, i) => i == 0 || t != seen[i - 1].task); }

	/// <summary>The speeds seen on the first leg driven in reverse.</summary>
	static List<int> Back(List<(Task task, bool reverse, int kmh)> seen) { return seen.SkipWhile(s => s.task != Task.DriveRvs).TakeWhile(s => s.task == Task.DriveRvs).Select(s => s.kmh).ToList(); }

	[Fact]
	public void WaypointsAreTakenInOrderWithTheSpeedLimitsOfTheLastOneReachedAndLoopBack()
	{
		// Strong: on up the lane (25 km/h), back down it in reverse (12 km/h), the last part slowly (6 km/h: the waypoint after the switch to reverse is not skipped), forward round again
		var seen = Watch(Started("Carpark_Strong"));
		Assert.InRange(seen.Where(s => !s.reverse).Max(s => s.kmh), 24, 28);
		Assert.InRange(seen.Where(s => s.reverse).Max(s => s.kmh), 11, 14);
		Assert.InRange(Back(seen).Skip(Back(seen).Count - 4).Max(), 5, 7);
		Assert.Equal(new[] { Task.DriveFwd, Task.DriveRvs, Task.DriveFwd, Task.DriveRvs }, Tasks(seen).Take(4));
		// Rapid: a wait before going up, one before reversing down to the last waypoint, from which it reverses slowly (6 km/h) to the first and round again
		seen = Watch(Started("Carpark_Rapid"));
		Assert.Equal(new[] { Task.DriveFwd, Task.Hold, Task.DriveFwd, Task.Hold, Task.DriveRvs, Task.Hold, Task.DriveFwd }, Tasks(seen).Take(7));
		var back = Back(seen);
		Assert.InRange(back.Max(), 11, 14);
		Assert.InRange(back.Skip(back.Count - 4).Max(), 5, 7);
	}

	[Fact]
	public void FinishingParksInNeutralMakesTheCarStaticOrRemovesItWithItsWaypoints()
	{
		// Cargo waits blinking right before it parks, Law blinking left before it is left without a driver, Bolt blinking right before it is removed
		foreach (var (scene, order) in new[] { ("Carpark_Cargo", Order.FinishPark), ("Carpark_Law", Order.FinishMakeStatic), ("Carpark_Bolt", Order.FinishDestory) })
		{
			var p = Started(scene);
			var npc = Npc;
			string log = p.Do(Enumerable.Repeat("wait 1", 12).ToArray());
			Assert.Contains("+ sound npc_stop_engine", log);
			Assert.Contains(scene == "Carpark_Law" ? "+ light npc_blinker_left" : "+ light npc_blinker_right", log);
			log += p.Do("wait 3");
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
		foreach (var (scene, reaction) in new[] { ("Carpark_Cargo", Contact.Hold), ("Carpark_Rapid", Contact.HoldBlink), ("Carpark_Law", Contact.Park), ("Carpark_Bolt", Contact.MakeStatic), ("Channel_A", Contact.Destory), ("Carpark_Strong", Contact.Ignore) })
		{
			var p = Started(scene);
			var npc = Npc; var snd = npc.GetComponent<NpcCarSound>();
			string log = DriveInto(p);
			Assert.Equal(reaction != Contact.Hold && reaction != Contact.HoldBlink && reaction != Contact.Ignore, log.Contains("+ sound npc_stop_engine"));
			var at = npc.transform.position;
			log += p.Do("wait 3");
			Assert.True(reaction == Contact.Ignore == (npc.transform.position - at).magnitude > 1, scene + " moved from " + at + " to " + npc.transform.position);
			// ignored, the contact leaves the route going on: from reverse to the next waypoints, forward round again
			if (reaction == Contact.Ignore) Assert.Contains("- light npc_reverse_lights", p.Do("wait 12"));
			Assert.Equal(reaction == Contact.HoldBlink, log.Contains("light npc_blinker_left") && log.Contains("light npc_blinker_right"));
			if (reaction == Contact.Park) Assert.Equal(NpcCarSound.EngineState.Off, snd.engineState);
			Assert.Equal(reaction == Contact.MakeStatic, !npc.GetComponent<NpcSimpleController>() && npc);
			Assert.Equal(reaction == Contact.Destory, !npc);
		}
	}

	[Fact]
	public void AHoldDuringABlinkingWaitKeepsTheCarStillAndItsBlinkerEndsAsWithoutTheContact()
	{
		var p = Started("Carpark_Cargo");
		p.Do("wait 1");
		DriveInto(p);
		Assert.Equal((Task.Hold, true), (Driver.task, Npc.GetComponent<NpcLightFx>().overrideBlinkRight));
		var at = Npc.transform.position;
		p.Do("wait 6");
		Assert.Equal((Task.Hold, false), (Driver.task, Npc.GetComponent<NpcLightFx>().overrideBlinkRight));
		Assert.True((Npc.transform.position - at).magnitude < 0.5f, "moved to " + Npc.transform.position);
		Assert.DoesNotContain("light npc_blinker_right", p.Do("wait 1", "screen"));
	}

	[Fact]
	public void TheParkedNpcsSkinFollowsTheQualityAndItsColourSetAndLowMemoryTakesTheLowSetA()
	{
		foreach (var (quality, lram, tex, tex2, mat) in new[] { (0, 0, "npc_lo_col_b_x48", "npc_lo_col_c_x48", "NPC_low"), (3, 0, "npc_hi_col_b_x24", "npc_hi_col_c_x24", "NPC_high"), (3, 1, "npc_lo_col_a_x48", "npc_lo_col_a_x48", "NPC_low") })
		{
			var p = MissionTests.Level("Carpark_Common", "_io_set_Quality=" + quality, "sysLRAM=" + lram);
			string screen = p.Do("screen");
			Assert.Contains("parked parked_cars/parked_npc material " + mat + ", texture " + tex, screen);
			Assert.Contains("parked parked_cars/parked_npc_2 material " + mat + ", texture " + tex2, screen);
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
