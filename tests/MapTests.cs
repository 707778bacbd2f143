/*
 * Runs the whole map script through Host.Main with NAME=VALUE variables. It then checks the status
 * text, log, units, armies and triggers left in the static state. Parallel runs are off because
 * every test and every new map share that state.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

// the stand-in's state is static: one map at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MapTests
{
	internal static Trigger Find(string strName)
	{
		// Single throws if no trigger, or more than one, has the name, so a duplicate name also
		// fails the test.
		return RandomMap.Triggers.Single(t => t.mName == strName);
	}

	[Fact]
	public void MapWithoutScenarioFileFailsAndBuildsNothing()
	{
		// Without a scenarioFile variable the map reports failure and creates no trigger.
		Host.Main(new[] { "IsLEGENDARY=true" });

		Assert.Equal("Failed to load. Invalid scenarioFile.", RandomMap.StatusText);
		Assert.Empty(RandomMap.Triggers);
	}

	[Theory]
	[InlineData("2", "MainPlayerID:[1], CoopPlayerID:[2]")]
	[InlineData("3", "region:[Winter], MainPlayerID:[1]")]
	public void MapLoadsScenarioAndWritesSoloOrCoopSettings(string strCoopPlayer, string strSettingsEnd)
	{
		// Coop player 2 gives settings that list both IDs. With 3, the line ends at
		// MainPlayerID:[1] after the region. bIsELITE=true is expected to set IsELITE to 1 and
		// leave the other two flags at 0.
		Host.Main(new[] { "scenarioFile=sample.scenario", "CoopPlayerID=" + strCoopPlayer, "bIsELITE=true" });

		Assert.Equal("Done.", RandomMap.StatusText);
		Assert.EndsWith(strSettingsEnd, RandomMap.Log.Single(line => line.StartsWith("MAP SETTINGS")));
		Assert.Equal(2, RandomMap.Units.Count(u => u.mProto == "NPC_Winter_Unit_IceKing"));
		Assert.Equal(new[] { "QuestVarSet(CYPRUS_NUGGET_DEFENDERS, 1)" }, Find("CYPRUS_NUGGET_CHECKER").mEffects);
		Assert.Equal(new[] { "QuestVarSet(IsREPEAT, 0)", "QuestVarSet(IsELITE, 1)", "QuestVarSet(IsLEGENDARY, 0)" }, Find("CommonMapSetup_TRIGGER_INIT").mEffects);
	}

	[Fact]
	public void EnemyDifficultyGivesEachAIPlayerTheTierValues()
	{
		Host.Main(new[] { "scenarioFile=sample.scenario" });

		// Ten difficulty triggers in all are expected for AI players 3 and 4.
		Assert.Equal(10, RandomMap.Triggers.Count(t => t.mName.Contains("_SetCustomUnitDifficulty_")));
		foreach(int p in new[] { 3, 4 })
		{
			Trigger tier3 = Find("P" + p + "_SetCustomUnitDifficulty_3");
			// The tier 3 trigger needs only a stored tier of 3 or more, so it also applies at
			// higher tiers.
			Assert.Equal(new[] { "QuestVarCheck(UtilsGT_PLAYER_TIER, >=, 3)" }, tier3.mConditions);
			Assert.Contains("ModifyProtounit(" + p + ", NPC_Winter_Unit_AbominableSnowmanFighter, Hitpoints, 150)", tier3.mEffects);
			Assert.Contains("ModifyProtounit(" + p + ", NPC_Winter_Unit_IceKing, HandBonusVsAbstractArcher, 0.27)", tier3.mEffects);
		}
	}

	[Fact]
	public void LegendaryMapStrengthensTheTowersOfEveryAIPlayer()
	{
		Host.Main(new[] { "scenarioFile=sample.scenario", "IsLEGENDARY=true" });

		List<string> effects = RandomMap.Triggers.SelectMany(t => t.mEffects).ToList();
		foreach(int p in new[] { 3, 4 })
		{
			Assert.Contains("ModifyProtounit(" + p + ", Gn_Bldg_WinterGuardTower, Hitpoints, 5000)", effects);
			Assert.Contains("ModifyProtounit(" + p + ", Gn_Bldg_WinterGuardTower, RangedBonusVsAbstractCavalry, 0.5)", effects);
		}
		// On a legendary map, neither the difficulty triggers nor the nugget checker is built, and
		// without GeneralsPlayerID no army is created.
		Assert.DoesNotContain(RandomMap.Triggers, t => t.mName.Contains("_SetCustomUnitDifficulty_") || t.mName == "CYPRUS_NUGGET_CHECKER");
		Assert.Empty(RandomMap.Armies);
	}

	[Fact]
	public void GeneralsAttackTheTownsAndDrainTeamOne()
	{
		// Generals player 4 with a 600-second start and the economy nerf on.
		Host.Main(new[] { "scenarioFile=sample.scenario", "IsLEGENDARY=true", "GeneralsPlayerID=4", "GeneralsTime=600", "bEconNerf=true" });

		Army army = RandomMap.Armies.Single();
		Assert.Equal("GENERALS_ATTACK", army.mName);
		// Every IceKing unit joins the single GENERALS_ATTACK army, which moves to 40,40 and then
		// on to 160,40.
		Assert.Equal(RandomMap.Units.Where(u => u.mProto == "NPC_Winter_Unit_IceKing").Select(u => u.mID), army.mUnits);

		Trigger move2 = Find("GENERALS_ATTACK_MOVE02");
		Assert.Equal(new[] { "ArmyMove(4, 0, 40,40, true, " + move2.mID + ")" }, Find("GENERALS_ATTACK_MOVE01").mEffects);
		Assert.Equal(new[] { "ArmyMove(4, 0, 160,40, true, -1)" }, move2.mEffects);
		Assert.Equal("Timer(600)", Find("GENERALS_ATTACK_START").mConditions.Single());

		List<Trigger> drains = RandomMap.Triggers.Where(t => t.mEffects.Any(e => e.StartsWith("GrantResources"))).ToList();
		// Players 1 and 2 each lose 100 of every resource in a looping trigger that starts with a
		// 10-second timer.
		Assert.Equal(new[] { "GrantResources(1, -100, -100, -100, -100)", "GrantResources(2, -100, -100, -100, -100)" }, drains.Select(t => t.mEffects.Single()));
		Assert.All(drains, t => Assert.True(t.mLoop));
		Assert.All(drains, t => Assert.Equal("Timer(10)", t.mConditions[0]));
	}

	[Theory]
	[InlineData("25", 3)]
	[InlineData("99", 5)]
	public void PlayerTierComesFromTheLevelUpToTheLastTier(string strLevel, int nTier)
	{
		// Level 25 gives tier 3, and level 99 is clamped to the last tier, 5.
		Host.Main(new[] { "scenarioFile=sample.scenario", "PlayerLevel=" + strLevel });

		Assert.Equal(new[] { "QuestVarSet(UtilsGT_PLAYER_TIER, " + nTier + ")" }, Find("UtilsGT_TRIGGER_INIT").mEffects);
	}

	[Fact]
	public void TierPastTheEndTakesTheLastValue()
	{
		float[] values = { 50, 100, 150 };

		Assert.Equal(100, RMScript.Core_GetArrayValue(2, values));
		Assert.Equal(150, RMScript.Core_GetArrayValue(7, values));
	}
}
