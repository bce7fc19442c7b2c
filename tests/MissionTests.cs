using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J13–J21 and J23: playing a mission, as the program runs it.</summary>
public class MissionTests
{
	/// <summary>A first start writes the defaults (normal difficulty, car 1, mission 1, car park); the settings given as
	/// "key=value" are saved; then the program is started again in the scene.</summary>
	internal static Play Level(string scene, params string[] prefs)
	{
		var first = new Play("teaser");
		foreach (var kv in prefs) PlayerPrefs.SetInt(kv.Split('=')[0], int.Parse(kv.Split('=')[1]));
		first.Do("quit");
		return new Play(scene, first.Data);
	}

	static LevelController Logic { get { return GameObject.Find("_logic").GetComponent<LevelController>(); } }

	[Fact]
	public void LevelStartKeepsTheMissionSpawnsThePlayerCountsDownAndShowsTheHud()
	{
		var p = Level("Carpark_Cargo", "_io_LC=2", "_io_LM=2");
		Assert.NotNull(GameObject.Find("Player/Car").GetComponent<MobileCarController>());
		string log = p.Do("wait 1.1");
		Assert.Contains("- texture count_3", log);
		Assert.Equal(new[] { "Mission_2" }, Object.FindObjectsOfType(typeof(ZoneID)).Select(z => ((ZoneID)z).transform.parent.name).Distinct());
		log = p.Do("wait 3");
		Assert.Contains("- texture count_2", log);
		Assert.Contains("+ text Lifes_attachedText: \"3\"", log);
		Assert.Contains("+ text Zones_attachedText: \"0/2\"", log);
		Assert.Contains("+ text Speedometer_attachedText: \"0\"", log);
		Assert.Contains("+ texture throttle", log);
		Assert.True(Logic.levelHasStarted);
	}
}
