/*
 * Drives the menu scenes through typed commands on Play runs, then checks the printed log, the
 * texts and textures shown, and the saved PlayerPrefs. Start writes the given ints into a fresh
 * data folder before the run reads it. For the "menu" scene, Start also waits two seconds so the
 * main menu has slid in before any tap. Stars builds three-star rank entries. ToMissions taps from
 * the main menu through the car and theme pages to the mission list. Each fact builds its own run,
 * so no state carries from one fact to the next.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The main menu and the steering suggestion, as the program runs them.</summary>
public class MenuTests
{
	/// <summary>A run started in <paramref name="scene"/> on a data folder holding the given saved ints ("key=value"), as a player would write them.</summary>
	static Play Start(string scene, params string[] prefs)
	{
		// A new Guid per call ("N" gives 32 hex digits with no hyphens), so no two runs share
		// saved data.
		var data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		// Each "key=value" becomes the tab-separated line "int\tkey\tvalue", e.g. "Common_0_1=3"
		// gives "int\tCommon_0_1\t3". Replace swaps every '=', so a value must not hold one. The
		// file exists before Play starts, so the run reads these as saved ints.
		File.WriteAllLines(Path.Combine(data, "PlayerPrefs.txt"), prefs.Select(kv => "int\t" + kv.Replace('=', '\t')));
		var p = new Play(scene, data);
		// The menu needs about two seconds to slide in: the first fact sees no Start item at 0.5 s
		// but sees it by 2 s.
		if (scene == "menu") p.Do("wait 2");
		return p;
	}

	/// <summary>
	/// Stars("Common", 0, 4) gives "Common_0_1=3" through "Common_0_4=3", which is twelve stars for
	/// Common in theme 0 (the car park). Missions count from 1.
	/// </summary>
	static string[] Stars(string car, int theme, int missions) { return Enumerable.Range(1, missions).Select(m => car + "_" + theme + "_" + m + "=3").ToArray(); }
	/// <summary>
	/// GameObject.Find returns null for a name with no active object, so these helpers throw when
	/// the element is not on screen.
	/// </summary>
	static string Text(string name) { return GameObject.Find(name).guiText.text; }
	static string Tex(string name) { return GameObject.Find(name).guiTexture.texture.name; }
	/// <summary>
	/// Returns only the output of this sequence. The final tap picks the theme by its button name.
	/// </summary>
	static string ToMissions(Play p, string theme) { return p.Do("tap Start", "wait 2", "tap CarStart", "wait 2", "tap " + theme, "wait 2"); }

	[Fact]
	public void MainMenuSlidesInWithItsVersionAndExitOrEscapeQuits()
	{
		// Built directly rather than through Start, so the two-second wait is skipped and the
		// slide-in can be watched at 0.5 s.
		var p = new Play("menu");
		Assert.DoesNotContain("Start", p.Do("wait 0.5"));
		string shown = p.Do("wait 1.5");
		// A shown text logs as "+ text Name: \"Text\"", and "+" marks an element that appeared.
		foreach (var item in new[] { "Start", "Options", "Credits", "Exit" }) Assert.Contains("+ text " + item + ": \"" + item + "\"", shown);
		Assert.Contains("VERSION 1.2R0 GMD", shown);
		// "[quit]" is printed when the program quits, after which the session reports Over.
		Assert.Contains("[quit]", p.Do("tap Exit"));
		Assert.True(p.Session.Over);
		Assert.Contains("[quit]", Start("menu").Do("key Escape"));
		// while the main menu flies out after Start, neither Escape nor Options is taken
		p = Start("menu");
		// Only three steps after Start the menu is still flying out, so Escape must not quit.
		Assert.DoesNotContain("[quit]", p.Do("tap Start", "step 3", "key Escape"));
		Assert.DoesNotContain("MusicSwitch", p.Do("tap Options", "wait 3"));
		// Out holds everything printed since the run began. The Options tap was ignored, and the
		// run still reached car selection.
		Assert.Contains("+ text CarName", p.Out.ToString());
	}

	[Fact]
	public void EachOptionCyclesIsSavedAndAQualityChangeReloadsTheMenu()
	{
		var p = Start("menu");
		// One tap on each of the seven options. Some are tapped by their label and some by their
		// switch, and either one cycles the value.
		p.Do("tap Options", "wait 2.5", "tap MusicSwitch", "tap Quality", "tap MirrorHudSwitch", "tap InputHud", "tap DifficultySwitch", "tap Camera", "tap AutoReverseSwitch");
		Assert.Equal(new[] { "On", "Medium", "On", "Tilt", "Normal", "Near", "On" }, new[] { "MusicSwitch", "QualitySwitch", "MirrorHudSwitch", "InputHudSwitch", "DifficultySwitch", "CameraSwitch", "AutoReverseSwitch" }.Select(Text));
		Assert.Contains("[scene] loader_mm", p.Do("tap OptionsBack"));
		// A new run on the same data clears IO's memory, so the values read next come from what
		// was saved.
		new Play("loader_mm", p.Data);
		Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1 }, new[] { IO.Settings.Music, IO.Settings.Quality, IO.Settings.MirrorHud, IO.Settings.InputHud, IO.Settings.Difficulty, IO.Settings.DefaultCam, IO.Settings.AutoReverse });
	}

	[Fact]
	public void OptionsWrapAtTheirLimitsMusicPausesAndResumesAndBackReturns()
	{
		var p = Start("menu");
		var music = GameObject.Find("music").audio;
		// With no saved music value the music is off. The first tap turns it on and a second tap
		// turns it off again.
		Assert.False(music.isPlaying);
		p.Do("tap Options", "wait 2.5", "tap MusicSwitch");
		Assert.True(music.isPlaying);
		p.Do("wait 1", "tap MusicSwitch");
		Assert.False(music.isPlaying);
		// Starting from 0, four quality taps go 1, 2, 3 and back to 0, three input taps go 1, 2,
		// 0, and two auto-reverse taps go 1, 0. This shows the wrap at four, three and two values.
		p.Do("tap QualitySwitch", "tap QualitySwitch", "tap QualitySwitch", "tap QualitySwitch", "tap InputHudSwitch", "tap InputHudSwitch", "tap InputHudSwitch", "tap AutoReverse", "tap AutoReverse");
		Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { IO.Settings.Music, IO.Settings.Quality, IO.Settings.InputHud, IO.Settings.AutoReverse });
		Assert.Equal("Low Wheel Off", Text("QualitySwitch") + " " + Text("InputHudSwitch") + " " + Text("AutoReverseSwitch"));
		// With no quality change, Back returns to the main menu inside the scene and loads
		// nothing.
		string back = p.Do("tap OptionsBack", "wait 2");
		Assert.DoesNotContain("[scene]", back);
		Assert.Contains("+ text Start", back);
	}

	[Fact]
	public void ControlSizesChangeByTheLeftOrRightPartAndResizeThePreview()
	{
		var p = Start("menu");
		p.Do("tap Options", "wait 2.5", "tap ControlSizes", "wait 2");
		// The screen rects are read first, so the taps can land on the left or right part of each
		// control.
		Rect pedal = GameObject.Find("PedalSize").guiTexture.GetScreenRect(), wheel = GameObject.Find("WheelSize").guiTexture.GetScreenRect();
		// Two taps near the pedal's left edge each take one step off, giving -2. The tap at its
		// centre changes nothing. One tap near the wheel's right edge adds one step, giving +1.
		p.Do($"tapat {pedal.x + 10} {pedal.center.y}", $"tapat {pedal.x + 10} {pedal.center.y}", $"tapat {pedal.center.x} {pedal.center.y}", $"tapat {wheel.xMax - 10} {wheel.center.y}");
		Assert.Equal(-2, PlayerPrefs.GetInt("sys_conBSize"));
		Assert.Equal(1, PlayerPrefs.GetInt("sys_conWSize"));
		Assert.Equal("-2 +1", Text("PedalSizeValue") + " " + Text("WheelSizeValue"));
		// The gas preview narrows by 9 pixels per step: 179 - 2 * 9 = 161.
		Assert.Equal(179f - 2 * 9, GameObject.Find("Gas").guiTexture.pixelInset.width);
		string screen = p.Do("screen");
		Assert.Contains("draw wheel at (x:40.00, y:287.00, width:393.00, height:393.00)", screen);
		Assert.Contains("text    ControlsBack", screen);
		string back = p.Do("tap ControlsBack", "wait 2.5");
		// Back removes the preview (Gas) and shows the options again.
		Assert.Contains("- texture Gas", back);
		Assert.Contains("+ text ControlSizes", back);
	}

	[Fact]
	public void CreditsShowTextsAndLogosAndBackReturns()
	{
		var p = Start("menu");
		string shown = p.Do("tap Credits", "wait 3");
		foreach (var item in new[] { "text CreditsHeader", "text CreditsNames", "text CreditsDisclaimer", "texture LogoA", "texture LogoB", "texture LogoC", "text CreditsBack" }) Assert.Contains("+ " + item, shown);
		Assert.Contains("+ text Start", p.Do("tap CreditsBack", "wait 2"));
	}

	[Fact]
	public void CarSelectionShowsStarsOrTheLockAndStartsOnlyAnUnlockedCar()
	{
		var p = Start("menu", Stars("Common", 0, 4));
		p.Do("tap Start", "wait 2");
		// Four missions at three stars give Common 12 of its 72 stars.
		Assert.Equal("12/72", Text("CarStars_attachedText"));
		// Two NextCar taps go Common, Cargo, Strong. The 0.6 s waits let each page slide.
		p.Do("tap NextCar", "wait 0.6", "tap NextCar", "wait 0.6");
		Assert.Equal("Strong", Text("CarName"));
		// Strong needs twelve Cargo stars, and Cargo has none.
		Assert.Equal("0/12 'Cargo' stars unlock this car", Text("CarLocked"));
		Assert.Equal("Locked", Text("CarStart"));
		Assert.Contains("draw lock", p.Do("screen"));
		// Tapping the start button of a locked car does not open the theme page.
		Assert.DoesNotContain("ThemeTitle", p.Do("tap CarStart", "wait 2"));
		p.Do("tap PreviousCar", "wait 0.6");
		Assert.Equal("Cargo 0/72", Text("CarName") + " " + Text("CarStars_attachedText"));
		Assert.DoesNotContain("draw lock", p.Do("screen"));
		Assert.Contains("+ text ThemeTitle", p.Do("tap CarStart", "wait 2"));
	}

	[Fact]
	public void LawOpensByTotalStarsOrTwelveCardsAndBoltByTotalStars()
	{
		var p = Start("menu", Stars("Common", 0, 4).Append("sys_sct=5").ToArray());
		// PreviousCar from the first car wraps to the last one, Bolt, and a second tap reaches
		// Law.
		p.Do("tap Start", "wait 2", "tap PreviousCar", "wait 0.6");
		Assert.Equal("Bolt 12/60 total stars unlock this car", Text("CarName") + " " + Text("CarLocked"));
		p.Do("tap PreviousCar", "wait 0.6");
		// Law shows both paths to unlocking: 12 of 120 total stars, and 5 of 12 cards.
		Assert.Equal("Law 12/120 5/12", Text("CarName") + " " + Text("TotalStars_attachedText") + " " + Text("gui_total_cards(Clone)_attachedText"));
		Assert.Equal("or find all 12 secret cards", Text("cardHint"));
		// Twelve cards alone, with no stars, open Law, and the card hint is then gone.
		p = Start("menu", "sys_sct=12");
		p.Do("tap Start", "wait 2", "tap PreviousCar", "wait 0.6", "tap PreviousCar", "wait 0.6");
		Assert.Equal("Law 0/72 Start", Text("CarName") + " " + Text("CarStars_attachedText") + " " + Text("CarStart"));
		Assert.Null(GameObject.Find("gui_card_hint(Clone)"));
		Assert.Contains("+ text ThemeTitle", p.Do("tap CarStart", "wait 2"));
		// coming from Bolt's page, opened by sixty stars, the locked Law reads Locked
		p = Start("menu", Stars("Common", 0, 18).Concat(Stars("Common", 1, 2)).ToArray());
		p.Do("tap Start", "wait 2", "tap PreviousCar", "wait 0.6");
		Assert.Equal("Bolt Start", Text("CarName") + " " + Text("CarStart"));
		p.Do("tap PreviousCar", "wait 0.6");
		Assert.Equal("Law Locked", Text("CarName") + " " + Text("CarStart"));
	}

	[Fact]
	public void ChannelIsLockedUnderFifteenCarparkStarsAndTheThemeIsSaved()
	{
		// The car park holds 4 * 3 + 2 = 14 stars, one short of the 15 the Channel needs.
		var p = Start("menu", Stars("Common", 0, 4).Append("Common_0_5=2").ToArray());
		p.Do("tap Start", "wait 2", "tap CarStart", "wait 2");
		Assert.Equal("15 Carpark stars unlock the Channel", Text("ThemeLocked"));
		Assert.Contains("draw lock at (x:864.00, y:328.00", p.Do("screen"));
		Assert.DoesNotContain("MissionsTitle", p.Do("tap Channel", "wait 2"));
		p.Do("tap Carpark", "wait 2");
		Assert.Equal("Common's Carpark-Missions (Easy)", Text("MissionsTitle"));
		// Choosing the Carpark saves theme index 0 under _io_TE.
		Assert.Equal(0, PlayerPrefs.GetInt("_io_TE"));
		// Five missions at three stars give 15, exactly enough. The Channel is then saved as theme
		// 1.
		p = Start("menu", Stars("Common", 0, 5));
		ToMissions(p, "Channel");
		Assert.Equal("Common's Channel-Missions (Easy)", Text("MissionsTitle"));
		Assert.Equal(1, PlayerPrefs.GetInt("_io_TE"));
	}

	[Fact]
	public void MissionsShowMedalsAndBadgesPageBySixAndAChoiceLoadsTheLoader()
	{
		// Mission 1 has rank 1 at difficulty 0. Mission 8 has rank 4 at difficulty 2.
		var p = Start("menu", "Common_0_1=1", "Common_0_1_d=0", "Common_0_8=4", "Common_0_8_d=2");
		ToMissions(p, "Carpark");
		// Rank 1 lights only the bronze medal, and difficulty 0 shows the easy badge.
		Assert.Equal("1 medal medal_off gold_off easy", Text("MissionA") + " " + Tex("BronzeA") + " " + Tex("SilverA") + " " + Tex("GoldA") + " " + Tex("DifficultyA"));
		Assert.False(GameObject.Find("PerfectA").guiTexture.enabled);
		// Pages hold six missions (A to F). The third tap leaves the page that starts at 13 in
		// place, so paging stops there.
		p.Do("tap NextPage", "tap NextPage", "tap NextPage");
		Assert.Equal("13", Text("MissionA"));
		p.Do("tap PreviousPage");
		// Rank 4 at difficulty 2 shows gold, the hard badge and the hard perfect badge.
		Assert.Equal("8 gold hard perfect_hard", Text("MissionB") + " " + Tex("GoldB") + " " + Tex("DifficultyB") + " " + Tex("PerfectB"));
		// Mission 7 has no saved rank, so its difficulty badge is hidden.
		Assert.False(GameObject.Find("DifficultyA").guiTexture.enabled);
		Assert.Contains("[scene] loader", p.Do("tap MissionB"));
		// LoadCar counts cars from 1 (Common) and themes from 0. MissionB on page two is mission
		// 8.
		Assert.Equal(new[] { 1, 0, 8 }, new[] { IO.State.LoadCar, IO.State.LoadTheme, IO.State.LoadMission });
	}

	[Fact]
	public void AMissionGoesThroughTheSteeringSuggestionWhenTheInputDoesNotSuitTheTheme()
	{
		// Input 0 is the wheel, 1 is tilt and 2 is arrows. The Carpark suggests the wheel to
		// arrows users, the Channel suggests arrows to wheel users, and any other pairing goes
		// straight to the loader.
		foreach (var (input, theme, scene) in new[] { (2, "Carpark", "_changeSteer_wheel"), (1, "Carpark", "loader"), (0, "Channel", "_changeSteer_arrow"), (2, "Channel", "loader") })
		{
			var p = Start("menu", Stars("Common", 0, 5).Append("_io_set_Input=" + input).ToArray());
			ToMissions(p, theme);
			// The trailing "\n" pins the exact scene name, so "loader" cannot match a longer name
			// such as loader_mm.
			Assert.Contains("[scene] " + scene + "\n", p.Do("tap NextPage", "tap MissionF"));
			// In the Carpark, NextPage shows missions 7–12, so MissionF is 12. In the Channel the
			// tap leaves page one, so MissionF is 6.
			Assert.Equal(theme == "Carpark" ? 12 : 6, IO.State.LoadMission);
		}
	}

	[Fact]
	public void MoreGamesAndFacebookOpenTheirLinksAndAdSettingsAsksForConsentAgain()
	{
		var p = Start("menu", "GsSBL=1", "sysConsent=0");
		Assert.Contains("[open url] http://slideme.org/user/examplegames", p.Do("tap More"));
		Assert.Contains("[open url] https://www.facebook.com/ExampleGames", p.Do("tap Facebook"));
		Assert.Contains("[scene] loader_policy", p.Do("tap AdSettings"));
		// Ad settings deletes the saved consent key and loads the policy scene, so consent is
		// asked for again.
		Assert.False(PlayerPrefs.HasKey("sysConsent"));
	}

	[Fact]
	public void SteeringSuggestionSwitchesOnYesAndKeepsOnSkip()
	{
		// Yes on the wheel suggestion saves input 0 and Yes on the arrow suggestion saves 2. Skip
		// keeps the saved 1.
		foreach (var (scene, tap, input) in new[] { ("_changeSteer_wheel", "Yes", 0), ("_changeSteer_arrow", "Yes", 2), ("_changeSteer_arrow", "Skip", 1) })
		{
			var p = Start(scene, "_io_set_Input=1");
			// A tap within the first half second is ignored and loads nothing.
			Assert.DoesNotContain("[scene]", p.Do("wait 0.5", "tap " + tap));
			// After a further second the same tap is taken, the choice is saved and the loader
			// follows.
			Assert.Contains("[scene] loader", p.Do("wait 1", "tap " + tap));
			Assert.Equal(input, PlayerPrefs.GetInt("_io_set_Input"));
		}
	}
}
