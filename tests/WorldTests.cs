/*
 * Loads scenes through MissionTests.Level or Play, hands saved data from one Play to the next
 * through Data, and reads the program's screen listing and its + and - log lines. The quality
 * level chosen in the options decides which meshes, glows and materials a scene keeps. The sun's
 * intensity follows the zone the car drives into. CarparkWorldLod switches the car park's level
 * groups by the height of the car's shadow, and UI pieces size themselves by tiers of screen width
 * plus height.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The world, quality and UI pieces of the scenes, as the program runs them; then the quality
/// thresholds, the car park's height bands and the screen size tiers they rest on.</summary>
public class WorldTests
{
	[Fact]
	public void QualityFromTheOptionsShapesTheNextMissionLampsBlinkTheSunDimsAndTheCarsHeightSwitchesLevels()
	{
		var menu = MissionTests.Level("menu");
		Assert.Contains("[quality] level 3", menu.Do("wait 2", "tap Options", "wait 2.5", "tap QualitySwitch", "tap QualitySwitch", "tap OptionsBack", "wait 1"));
		// menu.Data carries the quality picked in the options into this mission.
		var p = new Play("Channel_A", menu.Data);
		string screen = p.Do("wait 1", "screen");
		foreach (var seen in new[] { "mesh building material building_best", "mesh building/windows", "mesh puddles", "lamp lamp_steady/light\n", "glow lamp_steady/glow",
			"lamp lamp_blink/light blinking (channel_lamp_blink, speed 1.50)", "glow lamp_blink/glow blinking", "mesh river flowing", "sun Full, intensity 2.50, with blend" })
			Assert.Contains(seen, screen);
		Assert.DoesNotContain("lamp_off", screen);
		Assert.Contains("+ lamp lamp_random/light blinking", p.Do("wait 3"));
		// a glow that fades out when its view is blocked or out of range
		var glow = GameObject.Find("lamp_steady/glow").GetComponent<wsSceneGlow>();
		// Switching the glow to fading lets driving past block it, so the log shows it removed.
		glow.DisableType = wsSceneGlow.DisableTypeCollection.Fade;
		glow.Intensity.changeType = wsSceneGlow.IntensityParam.Type.Fade;
		string bridge = p.Do("hold throttle 5.5", "hold brake 2", "wait 2");
		Assert.Contains("+ sun Bridge", bridge);
		Assert.Contains("- glow lamp_steady/glow", bridge);
		// The bridge gives half the full intensity of 2.50, and the tunnel gives 0.63.
		Assert.Contains("sun Bridge, intensity 1.25", p.Do("screen"));
		Assert.Contains("+ sun Tunnel", p.Do("hold throttle 4", "hold brake 2", "wait 3"));
		Assert.Contains("sun Tunnel, intensity 0.63", p.Do("screen"));

		p = new Play("Carpark_Common", menu.Data);
		Assert.Contains("+ mesh Upper/deck lightmap CPLM/LightmapFar-0", p.Do("wait 4"));
		// backing up the ramp out of the tunnel band, still below the deck's level
		Assert.Contains("+ mesh TunnelLower/ramp", p.Do("hold throttle 8", "hold brake 2", "hold throttle 2", "hold brake 1"));
		Assert.Contains("- mesh TunnelLower/ramp", p.Do("hold reverse 1.5"));
		string down = p.Do("hold throttle 13");
		Assert.Contains("+ mesh Lower/deck lightmap CPLM/LightmapFar-3", down);
		Assert.Contains("- mesh Upper/deck", down);
	}

	[Fact]
	public void UiPiecesSizeFadeSlideAndRemoveThemselvesByTheScreenSize()
	{
		// Each row gives a screen size, a language and the expected rectangles as position then
		// width x height, with the language showing in the texture suffix.
		foreach (var (size, lang, yes, skip, question, banner, time) in new[] {
			("1024x600", "English", "[653,177 240x96] yes_EN", "[131,177 240x96] skip_EN", "525x15]", "[352,390 320x60] start_banner_LD", "x12]"),
			("1920x1080", "German", "[1192,302 516x206] yes_DE", "[212,302 516x206] skip_DE", "1120x32]", "[616,681 688x129] start_banner_HD", "x26]") })
		{
			var p = new Play("_changeSteer_wheel", null, "--screen", size, "--lang", lang);
			string start = p.Do("step 1", "screen");
			// One step in, the question has only begun to fade in and the Yes button is not yet
			// shown.
			Assert.Contains("fading Question, alpha 0.02", start);
			Assert.DoesNotContain("texture Yes", start);
			string shown = p.Do("wait 1.3", "screen");
			Assert.Contains("- fading Question", shown);
			Assert.Contains(question, shown);
			Assert.Contains("texture Yes " + yes, shown);
			Assert.Contains("texture Skip " + skip, shown);
			Assert.Contains("[scene] loader", p.Do("tap Yes"));

			p = new Play("Carpark_Common", p.Data, "--screen", size);
			Assert.Contains("texture startBanner " + banner, p.Do("wait 1", "screen"));
			string started = p.Do("wait 3.5");
			Assert.Contains("- texture startBanner", started);
			Assert.Contains("+ text showTime: \"0min 1sec", started);
			Assert.Contains(time + " \"0min 1sec", p.Do("screen"));
		}
	}

	[Fact]
	public void EachQualityLevelKeepsMoreDetailAndTakesItsOwnMaterials()
	{
		string[] names = { "low", "normal", "high", "best" };
		for (int q = 0; q < 4; q++)
		{
			MissionTests.Level("Channel_A", "_io_set_Quality=" + q);
			string s = Session.Listing();
			Assert.Contains("mesh building material building_" + names[q], s);
			Assert.Contains("mesh wall/left material wall_" + names[q], s);
			Assert.Contains("mesh wall/right material wall_" + names[q], s);
			// Each piece is listed exactly at the levels from its number up; windows, for example,
			// are absent at 0 and 1 and present at 2 and 3.
			foreach (var (seen, from) in new[] { ("mesh wall/pipes", 1), ("mesh trees", 1), ("sun Full", 1), ("mesh building/windows", 2), ("mesh bushes", 2),
				("glow lamp_steady/glow", 2), ("glow lamp_blink/glow", 2), ("with blend", 2), ("mesh kerb/grass", 3), ("mesh puddles", 3) })
				Assert.True(s.Contains(seen) == q >= from, seen + " at quality " + q);
			Assert.Contains("lamp lamp_blink/light", s);
		}
	}

	/// <summary>
	/// Joins the names of the active level groups in a fixed order, so one string comparison checks
	/// exactly which groups are on.
	/// </summary>
	static string Levels { get { var lod = Object.FindObjectOfType<CarparkWorldLod>(); return string.Join(" ", new[] { lod.Upper, lod.TunnelUpper, lod.TunnelLower, lod.Lower }.Where(g => g.activeSelf).Select(g => g.name)); } }

	[Fact]
	public void TheCarsHeightShowsItsBandsLevelsAndLowMemoryDevicesTakeTheSmallLightmaps()
	{
		// The memory value given to the teaser run reaches the car park through its Data and
		// selects the LRAM lightmaps checked at the end.
		var first = new Play("teaser", null, "--memory", "512");
		first.Do("quit");
		var p = new Play("Carpark_Common", first.Data);
		Assert.Equal("", Levels);
		p.Do("step 2");
		// With the car kinematic and its behaviour off, only the shadow's height, set below, moves
		// the bands.
		GameObject.Find("Player/Car").rigidbody.isKinematic = true;
		GameObject.Find("Player/Car").GetComponent<CarBehavior>().enabled = false;
		var shadow = GameObject.Find("Player/Car/shadow").transform;
		// Going from -2 back to -0.2 drops TunnelLower again, -4.5 after -6 keeps the lower pair,
		// and 0.5 returns to the upper pair.
		foreach (var (height, levels) in new[] { (1f, "Upper TunnelUpper"), (-0.1f, "Upper TunnelUpper"), (-2f, "Upper TunnelUpper TunnelLower"), (-0.2f, "Upper TunnelUpper"),
			(-6f, "TunnelLower Lower"), (-4.5f, "TunnelLower Lower"), (-9f, "TunnelLower Lower"), (0.5f, "Upper TunnelUpper") })
		{
			shadow.position = new Vector3(0, height, 0);
			p.Do("step 1");
			Assert.True(levels == Levels, height + ": " + Levels);
		}
		Assert.Contains("mesh Upper/deck lightmap CPLM/LRAM/LightmapFar-0", p.Do("screen"));
	}

	[Fact]
	public void SizesFollowTheSumOfWidthAndHeight()
	{
		// The tier turns on width plus height: 1199x680 sums to 1879 and stays small, 1200x680
		// sums to 1880 and takes the middle size, and 1650x1000 sums to 2650 and takes the
		// largest.
		foreach (var (size, yes, font) in new[] { ("640x480", "240x96", 15), ("1199x680", "240x96", 15), ("1200x680", "384x154", 24), ("1649x1000", "384x154", 24), ("1650x1000", "516x206", 32) })
		{
			new Play("_changeSteer_arrow", null, "--screen", size).Do("wait 1");
			var r = GameObject.Find("Yes").guiTexture.GetScreenRect();
			Assert.Equal(yes, r.width + "x" + r.height);
			Assert.Equal(font, GameObject.Find("Question").guiText.fontSize);
		}
	}
}
