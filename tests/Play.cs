using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the program as a player does, on a fresh data folder, and runs typed commands.</summary>
sealed class Play
{
	public readonly StringWriter Out = new StringWriter();
	public readonly Session Session;
	public readonly string Data;

	/// <summary>A new run of the program on <paramref name="data"/> (a fresh folder when null), with more options as typed.</summary>
	public Play(string scene = "teaser", string data = null, params string[] options)
	{
		Data = data ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		ForgetSettings();
		Session = new Session(Options.Parse(new[] { "--scene", scene, "--data", Data }.Concat(options).ToArray()), Out);
	}

	/// <summary>Runs the commands; returns what the program printed for them.</summary>
	public string Do(params string[] commands)
	{
		int from = Out.GetStringBuilder().Length;
		foreach (var c in commands) Assert.True(Session.Do(c), "command failed: " + c + "\n" + Out);
		return Out.ToString().Substring(from);
	}

	/// <summary>A new run of the program forgets what IO kept in memory (its settings are read again).</summary>
	public static void ForgetSettings()
	{
		foreach (var t in new[] { typeof(IO.Settings), typeof(IO.State), typeof(IO.Ranking) })
			foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (Nullable.GetUnderlyingType(f.FieldType) != null) f.SetValue(null, null);
		typeof(IO.Settings).GetField("language", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, string.Empty);
	}
}
