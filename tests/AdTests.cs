using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>J26 house ad, J27 statistics, J28 interstitial, against a server on this machine.</summary>
public class AdTests
{
	static byte[] Jpg(int w, int h)
	{
		var t = new Texture2D(w, h);
		for (int x = 0; x < w; x++) t.SetPixel(x, 0, Color.red);
		return t.EncodeToJPG();
	}

	static WWW Fetch(string url)
	{
		var w = new WWW(url);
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
		foreach (var name in new[] { "wsha_abcde.jpg", "wsha_tiny1.jpg", "banner.jpg" }) IO.ToAdCache(Fetch(server.Address + name));
		Assert.True(320 == IO.FromAdCache("http://any.example/wsha_abcde.jpg").width, p.Out.ToString());
		Assert.Equal(2, IO.FromAdCache("http://any.example/wsha_tiny1.jpg").width);
		Assert.Equal(new[] { "abcde.jpg" }, System.Array.ConvertAll(Directory.GetFiles(p.Data, "*.jpg"), Path.GetFileName));
	}
}
