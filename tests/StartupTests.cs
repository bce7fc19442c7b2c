/*
 * Starts the program at its first scenes and checks the defaults written on a first start, their
 * one-time migration and the low-memory quality. It also checks the policy screen's scroll, link,
 * consent and fade-in delay, and the loader's caption, language and quality. Most facts open a
 * fresh data folder. The consent fact reuses its folder after ForgetSettings, so the second start
 * reads only what was saved.
 */
using UnityEngine;
using Xunit;

/// <summary>The first start, the privacy policy and the loading screens, as the program runs them.</summary>
public class StartupTests
{
	[Fact]
	public void FirstStartWritesDefaultsPulsesTheLogoAndAsksForThePolicy()
	{
		// With no arguments a run starts the "teaser" scene on a fresh folder, which writes the
		// first-start defaults.
		var p = new Play();
		Assert.Equal(1, PlayerPrefs.GetInt("_io_set_Music"));
		Assert.Equal(1, PlayerPrefs.GetInt("_io_set_Difficulty"));
		Assert.Equal(1, PlayerPrefs.GetInt("_io_LC"));
		Assert.Equal(1, PlayerPrefs.GetInt("_io_LM"));
		Assert.Equal(1, PlayerPrefs.GetInt("_io_set_Quality"));
		Assert.Equal(0, PlayerPrefs.GetInt("sysLRAM"));
		Assert.True(PlayerPrefs.HasKey("sys_patched_1") && PlayerPrefs.HasKey("sys_patched_2") && PlayerPrefs.HasKey("GsSBL"));
		Assert.Equal(1, PlayerPrefs.GetInt("_io_set_autoRev"));
		p.Do("wait 0.3");
		var icon = GameObject.Find("Icon").guiTexture.pixelInset.width;
		// At 0.3 s the logo must be wider than 256 * 0.31 = 79.36 pixels.
		Assert.True(icon > 256 * 0.31f, "the music's loudness adds to the logo's growth: " + icon);
		// With no consent saved, the teaser moves to the policy scene within about 3.8 s.
		Assert.Contains("[scene] loader_policy", p.Do("wait 3.5"));
	}

	[Fact]
	public void MigrationsRunOnceAndALowMemoryDeviceGetsLowQuality()
	{
		var p = new Play();
		PlayerPrefs.SetInt("_io_set_Camera", 2);
		p.Do("quit");
		new Play("teaser", p.Data);
		// The second start on the same data keeps the changed camera, so the defaults and
		// migrations do not overwrite it.
		Assert.Equal(2, PlayerPrefs.GetInt("_io_set_Camera"));
		// A 512 MB device gets quality 0 and the sysLRAM flag set to 1.
		new Play("teaser", null, "--memory", "512");
		Assert.Equal(0, PlayerPrefs.GetInt("_io_set_Quality"));
		Assert.Equal(1, PlayerPrefs.GetInt("sysLRAM"));
	}

	[Fact]
	public void PolicyScrollsOpensInfoAndRecordsConsentSoTheNextStartSkipsIt()
	{
		var p = new Play("loader_policy");
		p.Do("wait 3");
		string first = GameObject.Find("txField").guiText.text;
		p.Do("drag base 0 300 # scrolls the policy text, as the README pastes it");
		Assert.NotEqual(first, GameObject.Find("txField").guiText.text);
		Assert.Contains("[open url] http://www.studio-site.example/mobile/en/privacy/", p.Do("tap Info"));
		// Agree saves consent and FirstStart, then loads loader_aml.
		Assert.Contains("[scene] loader_aml", p.Do("tap Agree"));
		Assert.True(PlayerPrefs.HasKey("sysConsent") && PlayerPrefs.HasKey("FirstStart"));
		// Clearing IO's memory makes the next start read consent from the saved data.
		Play.ForgetSettings();
		var next = new Play("teaser", p.Data);
		Assert.Contains("You consented before.", next.Out.ToString());
		Assert.Contains("[scene] loader_aml", next.Do("wait 4"));
	}

	[Fact]
	public void PolicyIgnoresTapsUntilItHasFadedIn()
	{
		var p = new Play("loader_policy");
		// At 0.6 s the policy is still fading in, so Agree is ignored and nothing is saved.
		Assert.DoesNotContain("[scene]", p.Do("wait 0.6", "tap Agree"));
		Assert.False(PlayerPrefs.HasKey("sysConsent"));
	}

	[Fact]
	public void LoaderCountsToTheChosenMissionInTheSystemLanguageAndAppliesQuality()
	{
		var p = new Play("loader_aml");
		string seen = "";
		// Steps one at a time until the scene changes or 10 s pass. seen keeps the last caption
		// shown before leaving.
		while (Application.loadedLevelName == "loader_aml" && Time.time < 10) { seen = GameObject.Find("dynamicTextField").guiText.text; p.Do("step 1"); }
		Assert.Equal("Loading 100%", seen);
		Assert.Equal("menu", Application.loadedLevelName);
		// Car 2, theme 1, mission 1 names Channel_A. The loader also applies quality 2 to
		// QualitySettings.
		IO.State.LoadCar = 2; IO.State.LoadTheme = 1; IO.State.LoadMission = 1; IO.Settings.Quality = 2;
		p.Do("quit");
		p = new Play("loader", p.Data);
		string log = p.Do("wait 1.2", "wait 4");
		Assert.Equal(2, QualitySettings.currentLevel);
		Assert.Contains("[scene] Channel_A", log);
		Assert.Equal(1, IO.Settings.Aic);
	}

	[Fact]
	public void LoaderCaptionIsInTheSystemLanguage()
	{
		// With the system language German, the caption reads "Lädt" and a percentage.
		var p = new Play("loader_aml", null, "--lang", "German");
		p.Do("wait 1.2");
		Assert.Matches("^Lädt [0-9]+%$", GameObject.Find("dynamicTextField").guiText.text);
	}
}
