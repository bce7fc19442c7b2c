/*
 * Plays single missions and checks the HUD log, physics readings (gear, speed, yaw, positions) and
 * saved PlayerPrefs for driving, zones, winning, losing, pausing, crashes, the camera, sounds and
 * secret cards. MissionRulesTests uses the same setup to check lives, mission groups, rank saving,
 * zone precision and pedal gears. Level first runs the "teaser" scene so first-start defaults
 * exist, saves the overrides over them, quits, and then starts the level on the same data folder.
 * A level counts down for about four seconds before the car answers, which is why most sequences
 * begin with "wait 4".
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing a mission and finding its secret cards, as the program runs it.</summary>
public class MissionTests
{
	/// <summary>A first start writes the defaults (normal difficulty, car 1, mission 1, car park); the settings given as
	/// "key=value" are saved; then the program is started again in the scene.</summary>
	internal static Play Level(string scene, params string[] prefs)
	{
		// A fresh "teaser" run writes the first-start defaults into a new data folder.
		var first = new Play("teaser");
		// The overrides are set after the defaults, so they win. Each value must be an int, or
		// int.Parse throws.
		foreach (var kv in prefs) PlayerPrefs.SetInt(kv.Split('=')[0], int.Parse(kv.Split('=')[1]));
		// Quitting ends the first run, and the level run then starts on the data it left.
		first.Do("quit");
		return new Play(scene, first.Data);
	}

	/// <summary>
	/// Looked up on each use, because every new run loads a new scene with a new controller.
	/// </summary>
	static LevelController Logic { get { return GameObject.Find("_logic").GetComponent<LevelController>(); } }

	[Fact]
	public void LevelStartKeepsTheMissionSpawnsThePlayerCountsDownAndShowsTheHud()
	{
		// Car 2 (Cargo) and mission 2.
		var p = Level("Carpark_Cargo", "_io_LC=2", "_io_LM=2");
		Assert.NotNull(GameObject.Find("Player/Car").GetComponent<MobileCarController>());
		string log = p.Do("wait 1.1");
		Assert.Contains("- texture count_3", log);
		// Every zone in the scene has Mission_2 as its parent, so only the chosen mission's zones
		// are loaded.
		Assert.Equal(new[] { "Mission_2" }, Object.FindObjectsOfType(typeof(ZoneID)).Select(z => ((ZoneID)z).transform.parent.name).Distinct());
		// By 4.1 s the countdown has moved past count_2. The HUD then shows 3 lives, 0 of 2 zones
		// and 0 km/h.
		log = p.Do("wait 3");
		Assert.Contains("- texture count_2", log);
		Assert.Contains("+ text Lifes_attachedText: \"3\"", log);
		Assert.Contains("+ text Zones_attachedText: \"0/2\"", log);
		Assert.Contains("+ text Speedometer_attachedText: \"0\"", log);
		Assert.Contains("+ texture throttle", log);
		Assert.True(Logic.levelHasStarted);
	}

	static Transform Car { get { return GameObject.Find("Player/Car").transform; } }
	/// <summary>
	/// DeltaAngle maps the yaw into -180..180, so a left turn reads negative: 350° gives -10.
	/// </summary>
	static float Yaw { get { return Mathf.DeltaAngle(0, Car.eulerAngles.y); } }

	[Fact]
	public void DrivingShiftsUpShowsKmhAndSteersByArrowsTiltOrWheelMirroredOrNot()
	{
		// Arrows input with the HUD mirrored.
		var p = Level("Carpark_Common", "_io_set_Input=2", "_io_set_Mirror=1");
		// Seven seconds of full throttle from rest reach third gear.
		p.Do("wait 4", "hold throttle 7");
		Assert.Equal(3, Car.GetComponent<Drivetrain>().gear);
		int kmh = int.Parse(GameObject.Find("Speedometer_attachedText").guiText.text);
		// Speed in m/s times 3.6 gives km/h. The shown value may lag up to 1.5 below this and may
		// not exceed it: for 12 m/s (43.2 km/h) the display must read 42 or 43.
		Assert.InRange(Car.rigidbody.velocity.magnitude * 3.6f - kmh, 0, 1.5f);
		Assert.True(kmh > 40, "speed " + kmh);
		p.Do("hold steerLeft 1");
		Assert.True(Yaw < -10, "arrows: " + Yaw);
		// Mirroring moves the pedals to the left edge.
		Assert.True(GameObject.Find("throttle").guiTexture.GetScreenRect().x < 100, "mirrored pedals");
		string screen = p.Do("screen");
		// Mirroring puts the arrows on the right, at x 896 and 1088.
		Assert.Contains("texture steerLeft [896,", screen);
		Assert.Contains("texture steerRight [1088,", screen);

		p = Level("Carpark_Common", "_io_set_Input=1");
		// Tilt 0.5 0 -1 steers right, so the yaw must pass +10.
		p.Do("wait 4", "tilt 0.5 0 -1", "hold throttle 2");
		Assert.True(Yaw > 10, "tilt: " + Yaw);

		p = Level("Carpark_Common", "_io_set_Input=0");
		Assert.Contains("draw steeringWheel at (x:40.00, y:296.00", p.Do("wait 4", "screen"));
		// A one-second drag starting on the wheel turns it, and the car's yaw passes +3.
		p.Do("hold throttle 2", "drag 232 400 200 -150 1");
		Assert.True(Yaw > 3, "wheel: " + Yaw);
		p = Level("Carpark_Common", "_io_set_Input=0", "_io_set_Mirror=1");
		Assert.Contains("draw steeringWheel at (x:856.00", p.Do("wait 4", "screen"));
	}

	[Fact]
	public void ZonesAreParkedInForThreeSecondsOrPassedAndTimeTheirSectorWithGuidance()
	{
		var p = Level("Carpark_Common", "_io_LM=2");
		string screen = p.Do("wait 4", "screen");
		// Mission 2 begins with drive-through zone 1 active and parking zone 2 next. The guide
		// arrow floats at height 1.2 over zone 1's position (0, 0, 8).
		Assert.Contains("zone Mission_2/zone_1 drive-through Active, tint (0.82, 0.70, 0.37, 0.50) at (0.0, 0.0, 8.0)", screen);
		Assert.Contains("zone Mission_2/zone_2 parking Next, tint (0.63, 0.59, 0.47, 0.00)", screen);
		Assert.Contains("marker arrowMarker at (0.0, 1.2, 8.0)", screen);
		string log = p.Do("hold throttle 4");
		// Driving through zone 1 clears it and activates zone 2. The count reaches 1/2 and the
		// sector timer starts at 18.
		foreach (var e in new[] { "+ zone Mission_2/zone_1 drive-through Clear", "+ zone Mission_2/zone_2 parking Active", "- hint hintPoint" }) Assert.Contains(e, log);
		Assert.Contains("+ text Zones_attachedText: \"1/2\"", log);
		Assert.Contains("+ text gui_timer_start_caption: \"Sector time started\"", log);
		Assert.Contains("+ text SectorTime_attachedText: \"18\"", log);
		log = p.Do("hold brake 0.2");
		// A short brake inside the parking zone shows Match at once.
		Assert.Contains("+ texture Match", log);
		Assert.Contains("+ zone Mission_2/zone_2 parking Match", log);
		// Holding still then shows Wait, and the zone is still uncounted (1 left).
		Assert.Contains("+ texture Wait", p.Do("hold brake 1.3", "wait 1"));
		Assert.Equal(1, Logic.zonesToComplete);
		// About three more seconds parked complete the zone, which leaves 0 and passes the sector
		// timer.
		log = p.Do("wait 3");
		Assert.Equal(0, Logic.zonesToComplete);
		Assert.Contains("+ text gui_timer_passed_caption: \"Sector time passed\"", log);

		p = Level("Carpark_Common", "_io_LM=3");
		// Mission 3 shows the uTurn cue, and its zone never shows the parking Wait.
		Assert.Contains("+ texture uTurn", p.Do("wait 4", "hold throttle 3", "hold brake 1"));
		Assert.DoesNotContain("+ texture Wait", p.Do("wait 4"));
	}

	/// <summary>
	/// In mission 1 of Carpark_Common, three seconds of throttle reach the parking zone and one
	/// second of brake stops in it.
	/// </summary>
	const string Park = "hold throttle 3", Stop = "hold brake 1";

	[Fact]
	public void WinningSavesTheRankShowsStarsAndUnlocksThenNextRestartAndExit()
	{
		// With missions 2 and 3 at three stars, winning mission 1 brings Common to 3 + 3 + 3 = 9
		// stars, because a rank of 4 counts as three. The cargo unlock caption follows from this.
		var p = Level("Carpark_Common", "Common_0_2=3", "Common_0_3=3");
		// Four seconds of countdown, the park and stop, about three seconds held in the zone, then
		// two seconds for the victory screen.
		string log = p.Do("wait 4", Park, Stop, "wait 4", "wait 2");
		Assert.Contains("+ text VictoryHead: \"Mission complete\"", log);
		Assert.Contains("+ texture StarC", log);
		Assert.Contains("+ texture Perfect", log);
		Assert.Contains("+ text unlocked_car_cargo_caption: \"cargo unlocked\"", log);
		// No life was lost, so the rank is 4 (three stars plus perfect), saved at the default
		// difficulty 1.
		Assert.Equal(4, PlayerPrefs.GetInt("Common_0_1"));
		Assert.Equal(1, PlayerPrefs.GetInt("Common_0_1_d"));
		Assert.Contains("[scene] Carpark_Common", p.Do("tap Next"));
		Assert.Equal(2, IO.State.LoadMission);
		Assert.Contains("+ text Zones_attachedText: \"0/2\"", p.Do("wait 4"));
		Assert.Contains("+ text VictoryHead", p.Do("hold throttle 4", "hold brake 1.5", "wait 4", "wait 2"));
		Assert.Contains("[scene] Carpark_Common", p.Do("tap Restart"));
		Assert.Equal(2, IO.State.LoadMission);
		Assert.Contains("[scene] loader_mm", p.Do("wait 4", "hold throttle 4", "hold brake 1.5", "wait 4", "wait 2", "tap Exit"));
	}

	[Fact]
	public void LosingAllLivesFailsWithTheReasonThenRestartAndExit()
	{
		// Difficulty 2 gives a single life, so one crash while reversing fails the mission.
		var p = Level("Carpark_Common", "_io_set_Difficulty=2");
		string log = p.Do("wait 4", "hold reverse 2.5", "wait 1");
		Assert.Contains("+ text FailedHead: \"Mission failed\"", log);
		Assert.Contains("+ text Reason_attachedText: \"No lives left\\n\"", log);
		Assert.Contains("[scene] Carpark_Common", p.Do("tap Restart"));
		Assert.Contains("[scene] loader_mm", p.Do("wait 4", "hold reverse 2.5", "wait 1", "tap Exit"));
	}

	[Fact]
	public void PauseFreezesTheLevelAndContinuesRestartsOrExits()
	{
		var p = Level("Carpark_Common");
		// Escape pauses and sets timeScale to 0, so the throttle held next cannot move the car.
		string log = p.Do("wait 4", "hold throttle 1", "key Escape");
		Assert.Contains("+ text PauseHead: \"Pause\"", log);
		Assert.Equal(0, Time.timeScale);
		float z = Car.position.z;
		p.Do("hold throttle 1", "wait 1");
		Assert.Equal(z, Car.position.z);
		log = p.Do("tap Continue", "wait 1");
		Assert.Contains("- text PauseHead: \"Pause\"", log);
		Assert.Contains("+ texture Lifes", log);
		Assert.NotEqual(z, Car.position.z);
		// The P key pauses too.
		Assert.Contains("[scene] Carpark_Common", p.Do("key P", "tap Restart"));
		Assert.Contains("[scene] loader_mm", p.Do("wait 4", "key P", "tap Exit"));
		// paused again while the camera buttons slide back in: they stay out under the dialog
		p = Level("Carpark_Common");
		// Twenty steps after Continue the camera buttons are still sliding back in when the second
		// pause arrives.
		p.Do("wait 4", "key Escape", "tap Continue", "step 20", "key Escape", "wait 1");
		Assert.DoesNotContain("texture camFar", p.Do("screen"));
		Assert.Contains("texture camFar [1171,650", p.Do("tap Continue", "wait 1", "screen"));
	}

	[Fact]
	public void ACrashCostsOneLifeAndKnocksTheObstacleAwayAndGettingStuckFails()
	{
		// in the channel the road ends at the water (the car park goes on down its ramp)
		var p = Level("Channel_A", "_io_set_Quality=2");
		// The scene's obstacle, taken before the crash, so its position can be compared
		// afterwards.
		var cone = Object.FindObjectOfType<ObstacleController>();
		// Reversing for 2.5 s hits the cone: lives go from 3 to 2 and the cone is knocked.
		string log = p.Do("wait 4", "hold reverse 2.5");
		Assert.Contains("+ text Lifes_attachedText: \"2\"", log);
		Assert.Contains(" knocked", log);
		// the light cone is shoved on ahead of the heavy car, which goes on past where it stood
		Assert.True(Car.position.z < -6 && cone.transform.position.z < Car.position.z, "car " + Car.position + ", cone " + cone.transform.position);
		// Nine seconds of throttle drive to the road's end at the water. The following six seconds
		// without progress fail with the stuck reason.
		log = p.Do("hold throttle 9", "wait 6");
		Assert.Contains("+ text FailedHead", log);
		Assert.Contains("+ text Reason_attachedText: \"The car got stuck\\n\"", log);
	}

	[Fact]
	public void CameraShowsTheIntroThenTheSavedViewSwitchesOrbitsAndTurnsRoundInReverse()
	{
		// Saved camera 1 is the Near view, as in the menu.
		var p = Level("Carpark_Common", "_io_set_Camera=1", "_io_LM=3");
		var cam = GameObject.Find("Player/cam").GetComponent<CameraController>();
		// One second in, the intro camera is still at (12, 7, -12). By 4.5 s the saved view has
		// taken over.
		Assert.Contains("camera cam at (12.0, 7.0, -12.0)", p.Do("wait 1", "screen"));
		p.Do("wait 3.5");
		Assert.Equal(CameraController.ViewModes.Near, cam.ViewMode);
		p.Do("tap camTop");
		Assert.Equal(CameraController.ViewModes.Top, cam.ViewMode);
		// A horizontal drag of 100 pixels in the far view leaves yawAngle at 100.
		p.Do("tap camFar", "drag 640 600 100 0 1");
		Assert.Equal(CameraController.ViewModes.Far, cam.ViewMode);
		Assert.Equal(100, cam.yawAngle);
		p.Do("hold reverse 1");
		// Reversing swings the camera round to -180.
		Assert.Equal(-180, cam.yawAngle);
	}

	[Fact]
	public void TheCarSoundsLightsBlinksAndSmokesAsItIsDriven()
	{
		// Tilt input and quality 3.
		var p = Level("Carpark_Common", "_io_set_Input=1", "_io_LM=3", "_io_set_Quality=3");
		string log = p.Do("wait 4", "hold reverse 2.5");
		foreach (var e in new[] { "+ sound snd_idle", "+ sound snd_throttle", "+ light reverse_lights", "+ sound snd_crash_slow", "+ sound snd_wind" }) Assert.Contains(e, log);
		log = p.Do("hold brake 1.5", "hold throttle 3", "hold brake 0.3");
		foreach (var e in new[] { "+ light brake_lights", "+ light flare_brake_L", "+ sound snd_brake", "- light brake_lights" }) Assert.Contains(e, log);
		// A full right tilt at speed makes the car skid, the rear wheel smoke and the blinker loop
		// sound.
		log = p.Do("hold throttle 4", "tilt 1 0 -1", "wait 0.5", "wait 1", "wait 2");
		foreach (var e in new[] { "+ sound snd_skid", "+ particles smoke_RL", "+ sound snd_blink_loop" }) Assert.Contains(e, log);
		// reversing, the camera turns round to the front, where the headlights' flares are seen
		p = Level("Carpark_Bolt", "_io_LC=6", "_io_set_autoRev=1");
		Assert.Contains("+ light flare_head_L", p.Do("wait 4.5", "hold reverse 0.8", "wait 1.5"));
	}

	static float Pitch(string screen, string sound)
	{
		// The capture takes the digits and dots after "pitch ". InvariantCulture keeps '.' as the
		// decimal point on any machine. When the sound is absent the capture is "" and float.Parse
		// throws.
		return float.Parse(System.Text.RegularExpressions.Regex.Match(screen, "sound " + sound + ", pitch ([0-9.]+)").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
	}

	[Fact]
	public void TheEngineSoundRisesWithTheRevsAndEachCarBlendsInItsOwnSound()
	{
		// Cargo: the transmission, with the throttle's pitch and volume rising with the revs
		var p = Level("Carpark_Cargo", "_io_LC=2");
		string idle = p.Do("wait 4", "screen");
		string driving = p.Do("hold throttle 3", "screen");
		// At the higher revs the throttle pitch must rise by more than 0.2.
		Assert.True(Pitch(driving, "snd_throttle") > Pitch(idle, "snd_throttle") + 0.2f, driving);
		Assert.True(Pitch(driving, "snd_engine_blend") > Pitch(idle, "snd_engine_blend"), driving);
		// Strong: a whine in reverse only
		p = Level("Carpark_Strong", "_io_LC=3");
		Assert.DoesNotContain("snd_engine_blend", p.Do("wait 4", "hold throttle 2", "hold brake 2"));
		Assert.Contains("+ sound snd_engine_blend", p.Do("hold reverse 2"));
		// Rapid: the turbo, once the throttle opens fully at high revs
		p = Level("Carpark_Rapid", "_io_LC=4");
		Assert.DoesNotContain("snd_engine_blend", p.Do("wait 4", "hold throttle 3"));
		Assert.Contains("+ sound snd_engine_blend", p.Do("hold throttle 3"));
	}

	[Fact]
	public void ASecretCardIsCollectedOnTheWayCountedOnVictoryAndTheTwelfthUnlocksLaw()
	{
		// a second card on the way: each card saved counts
		var p = Level("Carpark_Common", "sys_sct=10");
		((GameObject)Object.Instantiate(GameObject.Find("secretCard"), new Vector3(-1.2f, 0.5f, 8), Quaternion.identity)).GetComponent<SecretCardController>().cardID = 2;
		// Both cards lie on the way to the parking zone. Picking them up does not yet change the
		// saved count of 10.
		string log = p.Do("wait 4", Park);
		Assert.Contains("+ text gui_card_collected_caption: \"Secret card found\"", log);
		Assert.Contains("- secret secretCard/card", log);
		Assert.Equal(10, PlayerPrefs.GetInt("sys_sct"));
		log = p.Do(Stop, "wait 4", "wait 2");
		Assert.Contains("+ text gui_card_success_caption: \"Secret card saved\"", log);
		Assert.Contains("Law UNLOCKED!", log);
		// Only the victory saves the cards: 10 + 2 = 12, which unlocks Law.
		Assert.Equal(12, PlayerPrefs.GetInt("sys_sct"));
		p.Do("tap Restart");
		// After Restart the collected card is no longer in the level.
		Assert.Null(GameObject.Find("secretCard"));

		p = Level("Carpark_Common", "_io_set_Difficulty=2");
		// With a single life the crash fails the mission after the pickup, so the card is lost and
		// sys_sct is never written.
		log = p.Do("wait 4", Park, "hold reverse 5", "wait 1");
		Assert.Contains("+ text gui_card_failed_caption: \"Secret card lost\"", log);
		Assert.False(PlayerPrefs.HasKey("sys_sct"));
	}
}

/// <summary>The rules the missions rest on: lives and group by difficulty, car and mission; rank and its saving; zone precision; pedal gears.</summary>
public class MissionRulesTests
{
	/// <summary>
	/// Found fresh on each use, since each Level run loads a new scene.
	/// </summary>
	static LevelController Logic { get { return GameObject.Find("_logic").GetComponent<LevelController>(); } }
	static Drivetrain Gears { get { return GameObject.Find("Player/Car").GetComponent<Drivetrain>(); } }

	[Fact]
	public void LivesFollowTheDifficultyAndTheChannelGroupTheCarAndTheMissionsParity()
	{
		// "step 1" lets the level set itself up. Difficulty 0 gives 6 lives and difficulty 2 gives
		// 1.
		MissionTests.Level("Carpark_Common", "_io_set_Difficulty=0").Do("step 1");
		Assert.Equal(6, Logic.lifes);
		MissionTests.Level("Carpark_Common", "_io_set_Difficulty=2").Do("step 1");
		Assert.Equal(1, Logic.lifes);
		// The Channel at difficulty 2 still gives 3 lives.
		MissionTests.Level("Channel_B", "_io_TE=1", "_io_LC=3", "_io_LM=4", "_io_set_Difficulty=2").Do("step 1");
		Assert.Equal(3, Logic.lifes);
		// Car 3 with mission 4 loads the Mission_6 group only.
		Assert.NotNull(GameObject.Find("Mission_6"));
		Assert.Null(GameObject.Find("Mission_5"));
		MissionTests.Level("Channel_C", "_io_TE=1", "_io_LC=6", "_io_LM=5").Do("step 1");
		// Car 6 with mission 5 loads Mission_11 and not Mission_12.
		Assert.NotNull(GameObject.Find("Mission_11"));
		Assert.Null(GameObject.Find("Mission_12"));
	}

	[Fact]
	public void TheRankFallsWithLostLivesAndIsSavedOnlyWhenBetterOrAtAHigherDifficulty()
	{
		var p = MissionTests.Level("Carpark_Common", "Common_0_1=2", "Common_0_1_d=2");
		p.Do("wait 4");
		// Lives set to 2 after the start act as lost lives: the rank falls from 4 to 3.
		Logic.lifes = 2;
		p.Do("hold throttle 3", "hold brake 1", "wait 4", "wait 2");
		Assert.Equal(3, Logic.determinedRank);
		Assert.Equal(3, PlayerPrefs.GetInt("Common_0_1"));
		// Rank 3 beats the saved 2, so it is saved at the played difficulty 1, even though the
		// saved difficulty was 2.
		Assert.Equal(1, PlayerPrefs.GetInt("Common_0_1_d"));
		p = MissionTests.Level("Carpark_Common", "Common_0_1=4", "Common_0_1_d=2");
		// An equal rank (4) at difficulty 1, below the saved 2, is not saved, and the reason is
		// logged.
		Assert.Contains("Not saved because the acutal difficulty '1' is lower than saved difficulty '2'.", p.Do("wait 4", "hold throttle 3", "hold brake 1", "wait 4", "wait 2"));
		Assert.Equal(2, PlayerPrefs.GetInt("Common_0_1_d"));
		p = MissionTests.Level("Carpark_Common", "Common_0_1=4", "_io_set_Difficulty=2");
		p.Do("wait 4", "hold throttle 3", "hold brake 1", "wait 4", "wait 2");
		// The same rank at difficulty 2, with no difficulty saved yet, is saved with difficulty 2.
		Assert.Equal(4, Logic.determinedRank);
		Assert.Equal(2, PlayerPrefs.GetInt("Common_0_1_d"));
	}

	[Fact]
	public void AParkingZoneTakesACarOffByItsDifficultysPrecision()
	{
		foreach (var (difficulty, parked) in new[] { (0, true), (1, false) })
		{
			var p = MissionTests.Level("Carpark_Common", "_io_set_Difficulty=" + difficulty);
			p.Do("wait 4");
			// Moving zone 1 forward by 0.45 leaves the parked car off the zone's centre. Easy
			// precision still accepts it and normal precision does not.
			GameObject.Find("zone_1").transform.position += new Vector3(0, 0, 0.45f);
			p.Do("hold throttle 3", "hold brake 1", "wait 4");
			Assert.Equal(parked, Logic.levelHasFinished);
		}
	}

	[Fact]
	public void PedalsBrakeAgainstTheMotionBeforeTheyShiftThroughNeutral()
	{
		var p = MissionTests.Level("Carpark_Common", "_io_LM=3");
		// Two seconds of throttle reach gear 2.
		p.Do("wait 4", "hold throttle 2");
		Assert.Equal(2, Gears.gear);
		// A short reverse press while rolling forward only brakes, and the gear stays 2.
		Assert.Contains("+ light brake_lights", p.Do("hold reverse 0.3"));
		Assert.Equal(2, Gears.gear);
		p.Do("hold reverse 2");
		// Held longer, reverse shifts down to gear 0.
		Assert.Equal(0, Gears.gear);
		// Throttle pressed while in gear 0 brakes first, before any shift.
		Assert.Contains("+ light brake_lights", p.Do("hold throttle 0.1"));
		Assert.Equal(0, Gears.gear);
		p.Do("hold throttle 2");
		Assert.Equal(2, Gears.gear);
	}
}
