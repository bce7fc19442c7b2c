/*
 * Calls IO's static unlock, star, load-name and size rules directly, after a "loader_aml" run has
 * prepared a fresh data folder. xUnit makes a new instance per fact, so every fact starts from
 * empty saved data. Stars writes one rank per mission through setRank(car, theme, mission, rank,
 * difficulty).
 */
using UnityEngine;
using Xunit;

/// <summary>The unlock, star and settings rules the menu and the missions rest on.</summary>
public class RulesTests
{
	public RulesTests() { new Play("loader_aml"); }

	static void Stars(string car, int theme, int missions, int each)
	{
		// Missions count from 1, so Stars(..., 4, 3) sets missions 1–4 to three stars each.
		for (int m = 1; m <= missions; m++) IO.Ranking.setRank(car, theme, m, each, 1);
	}

	[Fact]
	public void CarsUnlockByTheStarsOfTheCarBefore()
	{
		// Car 0 is always open. Car 1 stays locked until car 0 holds requiredStars stars.
		Assert.False(IO.State.carLockState(0));
		Assert.True(IO.State.carLockState(1));
		int need = IO.Car[1].requiredStars;
		// One star short (need - 1 missions at one star each) still locks car 1. Exactly need
		// stars unlock it, and car 2 stays locked.
		Stars("Common", 0, need - 1, 1);
		Assert.True(IO.State.carLockState(1));
		Stars("Common", 0, need, 1);
		Assert.False(IO.State.carLockState(1));
		Assert.True(IO.State.carLockState(2));
	}

	[Fact]
	public void ChannelUnlocksAtFifteenCarparkStarsOfThatCar()
	{
		Assert.False(IO.State.themeLockState(0, 0));
		Stars("Common", 0, 4, 3);
		// The stars are 4 * 3 = 12 in the car park. The 18 Channel stars do not count toward the
		// 15.
		Stars("Common", 1, 6, 3);
		Assert.True(IO.State.themeLockState(0, 1));
		// Mission 5 at three stars gives 15 car-park stars, which opens the Channel.
		IO.Ranking.setRank("Common", 0, 5, 3, 2);
		Assert.False(IO.State.themeLockState(0, 1));
	}

	[Fact]
	public void LawOpensByCardsOrTotalStarsAndBoltByTotalStars()
	{
		Assert.False(IO.State.specialCondState("Law"));
		Assert.False(IO.State.specialCondState("Bolt"));
		PlayerPrefs.SetInt("sys_sct", 12);
		Assert.True(IO.State.specialCondState("Law"));
		PlayerPrefs.SetInt("sys_sct", 11);
		// 18 * 3 + 2 * 3 = 60 total stars open Bolt, but with 11 cards Law stays shut.
		Stars("Common", 0, 18, 3);
		Stars("Cargo", 0, 2, 3);
		Assert.Equal(60, IO.Ranking.getTotalRank());
		Assert.True(IO.State.specialCondState("Bolt"));
		Assert.False(IO.State.specialCondState("Law"));
	}

	[Fact]
	public void StarSumsClampEachMissionToThree()
	{
		// A rank of 7 counts as 3. Cargo's car park is 3 + 2 = 5, its Channel 3, Cargo's overall
		// 8, and the total with Common's 1 is 9.
		IO.Ranking.setRank("Cargo", 0, 1, 7, 2);
		IO.Ranking.setRank("Cargo", 0, 2, 2, 0);
		IO.Ranking.setRank("Cargo", 1, 1, 3, 1);
		IO.Ranking.setRank("Common", 0, 1, 1, 1);
		Assert.Equal(5, IO.Ranking.getThemeRank("Cargo", 0));
		Assert.Equal(3, IO.Ranking.getThemeRank("Cargo", 1));
		Assert.Equal(8, IO.Ranking.getOverallRank("Cargo"));
		Assert.Equal(9, IO.Ranking.getTotalRank());
	}

	[Fact]
	public void RankKeysHoldStarsAndDifficultyAndMissingKeysAreCreated()
	{
		IO.Ranking.setRank("Rapid", 1, 4, 2, 2);
		Assert.Equal(2, PlayerPrefs.GetInt("Rapid_1_4"));
		Assert.Equal(2, IO.Ranking.getMissionDifficulty("Rapid", 1, 4));
		Assert.False(PlayerPrefs.HasKey("Rapid_0_9"));
		// Reading an unset rank returns 0 and creates the key.
		Assert.Equal(0, IO.Ranking.getMissionRank("Rapid", 0, 9));
		Assert.True(PlayerPrefs.HasKey("Rapid_0_9"));
	}

	[Fact]
	public void LoadStringNamesTheCarparkByCarAndTheChannelByPrefix()
	{
		// LoadCar counts from 1, so car 3 is IO.Car[2]. The car park is named by car and the
		// Channel by the mission's prefix.
		IO.State.LoadCar = 3; IO.State.LoadTheme = 0; IO.State.LoadMission = 5;
		Assert.Equal("Carpark_" + IO.Car[2].Name, IO.State.getLoadString());
		IO.State.LoadTheme = 1; IO.State.LoadMission = 1;
		Assert.Equal("Channel_" + IO.Car[2].Theme[1].Mission[0].Prefix, IO.State.getLoadString());
	}

	[Fact]
	public void ControlSizesClampAndScreenSizesPickTheirTier()
	{
		// Out-of-range sizes clamp: 9 becomes 6 and -12 becomes -8.
		IO.Settings.ControlButtonSize = 9;
		IO.Settings.ControlWheelSize = -12;
		Assert.Equal(6, IO.Settings.ControlButtonSize);
		Assert.Equal(-8, IO.Settings.ControlWheelSize);
		Assert.Equal("md", IO.Settings.SizeMode());
		// An 800×480 screen is the "ld" tier with multiplier 1. A 1920×1080 screen is "hd" with
		// 2.15.
		Screen.width = 800; Screen.height = 480;
		Assert.Equal("ld", IO.Settings.SizeMode());
		Assert.Equal(1f, IO.Settings.SizeMul);
		Screen.width = 1920; Screen.height = 1080;
		Assert.Equal("hd", IO.Settings.SizeMode());
		Assert.Equal(2.15f, IO.Settings.SizeMul);
	}
}
