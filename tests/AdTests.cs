using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The house ad, the statistics and the interstitial, against a server on this machine.</summary>
public class AdTests
{
	/// <summary>
	/// Only row 0 is painted before encoding, so the image size is all that matters to the cache
	/// tests.
	/// </summary>
	static byte[] Jpg(int w, int h)
	{
		var t = new Texture2D(w, h);
		for (int x = 0; x < w; x++) t.SetPixel(x, 0, Color.red);
		return t.EncodeToJPG();
	}

	static WWW Fetch(string url)
	{
		var w = new WWW(url);
		// Waits at most 500 × 10 ms = 5 s. A download still unfinished by then is handed on as it
		// is.
		for (int i = 0; i < 500 && !w.isDone; i++) Thread.Sleep(10);
		return w;
	}

	[Fact]
	public void AdCacheKeepsOnlyServerImagesThatAreLargeEnough()
	{
		using var server = new LocalServer();
		server.Files["/wsha_abcde.jpg"] = Jpg(320, 200);
		server.Files["/wsha_tiny1.jpg"] = Jpg(100, 100);
		server.Files["/banner.jpg"] = Jpg(320, 200);
		var p = new Play("loader_aml");
		// Only names starting with wsha_ and at least 320×200 are kept. They are stored without
		// the prefix, so the folder ends with just abcde.jpg.
		foreach (var name in new[] { "wsha_abcde.jpg", "wsha_tiny1.jpg", "banner.jpg" }) IO.ToAdCache(Fetch(server.Address + name));
		// The cache is found by file name alone, so any host gives back the stored image.
		Assert.True(320 == IO.FromAdCache("http://any.example/wsha_abcde.jpg").width, p.Out.ToString());
		// An image that was not kept comes back 2 pixels wide, not as its own 100.
		Assert.Equal(2, IO.FromAdCache("http://any.example/wsha_tiny1.jpg").width);
		Assert.Equal(new[] { "abcde.jpg" }, System.Array.ConvertAll(Directory.GetFiles(p.Data, "*.jpg"), Path.GetFileName));
	}

	[Fact]
	public void HouseAdIsDownloadedCachedShownAgainFromTheCacheAndLogsItsTap()
	{
		using var server = new LocalServer();
		server.Files["/ad"] = System.Text.Encoding.UTF8.GetBytes("wsha_fghij.jpg");
		server.Files["/img/wsha_fghij.jpg"] = Jpg(430, 120);
		string[] opts = { "--ad-name", server.Address + "ad", "--ad-images", server.Address + "img/", "--stats", server.Address + "stats" };
		var p = new Play("menu", null, opts);
		Assert.Contains("+ texture sField", p.Do("wait 1"));
		Assert.True(File.Exists(Path.Combine(p.Data, "fghij.jpg")));
		p.Do("quit");
		// Cleared so that the check below sees only the second run's requests.
		server.Requests.Clear();
		p = new Play("menu", p.Data, opts);
		p.Do("wait 1");
		// The second run asks only for the ad name, because the image comes from the data folder.
		Assert.Equal(new[] { "/ad" }, server.Requests.ToArray());
		// Shown at a width of 320 although the image is 430 wide.
		Assert.Equal(320, GameObject.Find("sField").guiTexture.pixelInset.width);
		Assert.Contains("[open url] https://play.google.com/store/apps/developer?id=Sample+Games", p.Do("tap sField", "wait 0.1"));
		Assert.Contains("/stats?t=a&g=pr3d&a=" + (int)ActionName.AdImage, server.Requests);
	}

	[Fact]
	public void MenuLinksAreCountedAtTheStatisticsAddressAndAnEmptyAddressSendsNothing()
	{
		using var server = new LocalServer();
		var p = new Play("menu", null, "--stats", server.Address + "stats");
		p.Do("wait 2", "tap More", "tap Facebook", "wait 0.1");
		Assert.Equal(new[] { "/stats?t=a&g=pr3d&a=" + (int)ActionName.MoreGamesButton, "/stats?t=a&g=pr3d&a=" + (int)ActionName.Fasche }, server.Requests.ToArray());
		p.Do("wait 1.5");
		IO.LogActionCall("", ActionName.Fasche);
		Assert.Empty(GameObject.FindObjectsOfType(typeof(wsBackgroundRequest)));
	}

	[Fact]
	public void LevelEventsAreCountedAndAfterTwoRestartsAnInterstitialIsShownAtTheLevelsEnd()
	{
		using var server = new LocalServer();
		var p = MissionTests.Level("Carpark_Common", "_io_set_Difficulty=2");
		p = new Play("Carpark_Common", p.Data, "--stats", server.Address + "stats");
		const string crash = "hold reverse 2.5";
		// Two restarts after a crash raise Aic to 2 without an interstitial. The third failure
		// shows it and sets Aic back to 0.
		Assert.DoesNotContain("[interstitial]", p.Do("wait 4", crash, "wait 1", "tap Restart", "wait 4", crash, "wait 1", "tap Restart"));
		Assert.Equal(2, IO.Settings.Aic);
		Assert.Contains("[interstitial] shown", p.Do("wait 4", crash, "wait 1"));
		Assert.Equal(0, IO.Settings.Aic);
		p.Do("tap Restart", "wait 4", "key P", "tap Exit", "wait 0.1");
		string level = "/stats?t=l&g=pr3d&c=1&w=0&l=1&s=";
		// With the shared prefix cut off, each level request leaves only its event name. Every
		// fail is followed by its restart.
		Assert.Equal(new[] { "Start", "Fail", "RestartOnFail", "Start", "Fail", "RestartOnFail", "Start", "Fail", "RestartOnFail", "Start", "Cancel" }, server.Requests.ToArray().Select(r => r.Replace(level, "")));
	}
}
