/*
 * Runs the tutorial scenes through scripted Play commands and checks what the program shows and
 * logs. The first screen shows a notice; after it, a tap on one side loads the car park tutorial
 * and a tap on the other loads the game loader. In the tutorial each tutbox tap moves one step,
 * and the step's hint and camera pose come from TutorialController.Entry. The system language
 * picks the hint text and the screen size picks its height.
 */
using UnityEngine;
using Xunit;

/// <summary>The tutorial and the guide link, as the program runs them.</summary>
public class TutorialTests
{
	static string Hint { get { return GameObject.Find("hint").guiText.text; } }

	[Fact]
	public void FirstScreenLeadsThroughEachStepWithItsHintAndCameraPoseBackToTheLoader()
	{
		var p = new Play("_tutorial_first");
		p.Do("wait 1.5", "tap notice");
		Assert.True(GameObject.Find("tutStart").guiTexture.enabled);
		Assert.Contains("[scene] _tutorial_carpark", p.Do("wait 1.5", "tapat 960 270", "wait 2"));
		var tc = GameObject.Find("Main Camera").GetComponent<TutorialController>();
		// The car park tutorial starts with its speed readout at 0.
		Assert.Equal("0", GameObject.Find("Speed_attachedText").guiText.text);
		for (int i = 1; i < 7; i++)
		{
			string log = p.Do("tap tutbox", "wait 2");
			Assert.Equal(tc.Entry[i].English, Hint);
			Assert.True(Vector3.Distance(tc.transform.position, tc.Entry[i].CamPos.position) < 0.5f, "camera pose of step " + i);
			if (i == 5) Assert.Equal("10", GameObject.Find("SectionTime_attachedText").guiText.text);
			if (i == 6) foreach (var e in new[] { "+ sound npc_start_engine", "+ light npc_headlights" }) Assert.Contains(e, log);
		}
		// the traffic drives to its first waypoint and waits there blinking
		Assert.Contains("+ light npc_blinker_left", p.Do("wait 3"));
		// After the last tap the scene stays for at least 3.9 s, with the hint already hidden, and
		// changes within 4.1 s.
		Assert.DoesNotContain("[scene]", p.Do("tap tutbox", "wait 3.9"));
		Assert.False(GameObject.Find("hint").guiText.enabled);
		Assert.Contains("[scene] loader_aml", p.Do("wait 0.2"));
	}

	[Fact]
	public void FirstScreenIgnoresTapsDuringItsCooldownAndTheOtherSideGoesToTheGame()
	{
		var p = new Play("_tutorial_first");
		p.Do("wait 1", "tap notice");
		// At 1 s the tap leaves the notice up, unlike the tap at 1.5 s in the first test.
		Assert.True(GameObject.Find("notice").guiTexture.enabled);
		p.Do("wait 0.3", "tap notice", "tapat 320 270");
		Assert.Contains("[scene] loader_aml", p.Do("wait 1.2", "tapat 320 270"));
	}

	[Fact]
	public void HintsFollowTheSystemLanguageAndTheScreenSizeAndAQuickSecondTapSkipsNoStep()
	{
		var p = new Play("_tutorial_carpark", null, "--lang", "German", "--screen", "1920x1080");
		var tc = GameObject.Find("Main Camera").GetComponent<TutorialController>();
		// The second tap, 1 s after the first, must not skip ahead, so the hint is still that of
		// step 1.
		p.Do("tap tutbox", "wait 1", "tap tutbox");
		Assert.Equal(tc.Entry[1].German, Hint);
		Assert.Equal(44, GameObject.Find("hint").guiText.GetScreenRect().height);
		new Play("_tutorial_carpark", null, "--lang", "French");
		Assert.Equal(tc.Entry[0].Russian, Hint);
		Assert.Equal(22, GameObject.Find("hint").guiText.GetScreenRect().height);
	}

	[Fact]
	public void GuideLinkOpensTheGuideAddress()
	{
		Assert.Contains("[open url] https://guide.example/", new Play("_tutorial_first").Do("tap guide"));
	}
}
