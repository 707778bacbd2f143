using System.Collections.Generic;
using System.Linq;
using Xunit;
using static MapTests;

public class AttackTests
{
	// a map script on the sample scenario (map size 200, Player2's town at 160,40)
	static RMScript LoadScenario()
	{
		// The map is created before the scenario is loaded, because the RandomMap constructor
		// clears all static state, including what loading sets.
		RMScript map = new RMScript();
		RandomMap.InitializeFromScenario("sample.scenario");
		return map;
	}

	static List<UnitDataSet> Wave()
	{
		return new List<UnitDataSet> { new UnitDataSet("Spearman", 3), new UnitDataSet("Archer", 2) };
	}

	[Fact]
	public void PatrolWaveDeploysAfterItsDelayPatrolsAndSpawnsAgain()
	{
		RMScript map = LoadScenario();

		// Delay 30 and interval 60 for player 3, spawning at 10,10 and patrolling 50,50 then
		// 90,90. The assertions expect a third move back to 10,10 and a loop that also waits for
		// army 0 to be empty.
		int spawn = map.UtilsWA_SpawnPatrolLoop(30, 3, Wave(), new List<string> { "10,10" }, new List<string> { "50,50", "90,90" }, 60);

		// The wave method is expected to run the attack init as well.
		Assert.Equal(new[] { "QuestVarSet(ATTACK_COMPLETE, 0)" }, Find("UtilsAH_TRIGGER_INIT").mEffects);
		Trigger deploy = RandomMap.Triggers[spawn];
		Trigger loop = Find("UtilsAH_GROUP_0_TRIGGER_LOOP");
		Trigger move0 = Find("UtilsAH_GROUP_0_TRIGGER_MOVE0");
		Trigger move1 = Find("UtilsAH_GROUP_0_TRIGGER_MOVE1");
		Trigger back = Find("UtilsAH_GROUP_0_TRIGGER_MOVE2");
		Assert.False(deploy.mActive);
		// The effects follow build order: the deploys, then the loop's FireEvent, then the first
		// move's.
		Assert.Equal(new[] { "ArmyDeploy(3, 0, Spearman, 10,10, 3, true)", "ArmyDeploy(3, 0, Archer, 10,10, 2, true)", "FireEvent(" + loop.mID + ")", "FireEvent(" + move0.mID + ")" }, deploy.mEffects);
		Assert.Equal(new[] { "Timer(30)" }, Find("UtilsAH_GROUP_0_TRIGGER_DELAY").mConditions);
		Assert.Equal(new[] { "FireEvent(" + spawn + ")" }, Find("UtilsAH_GROUP_0_TRIGGER_DELAY").mEffects);
		Assert.Equal(new[] { "Timer(60)", "ArmyUnitCount(3, 0, ==, 0)" }, loop.mConditions);
		Assert.Equal(new[] { "FireEvent(" + spawn + ")" }, loop.mEffects);
		Assert.Equal(new[] { "ArmyMove(3, 0, 50,50, true, " + move1.mID + ")" }, move0.mEffects);
		Assert.Equal(new[] { "ArmyMove(3, 0, 90,90, true, " + back.mID + ")" }, move1.mEffects);
		Assert.Equal(new[] { "ArmyMove(3, 0, 10,10, true, -1)" }, back.mEffects);
	}

	[Fact]
	public void LoopWithoutArmyCheckWaitsOnlyForTheInterval()
	{
		RMScript map = LoadScenario();

		// The deploy trigger is built first as the argument. Group index 0 names every trigger
		// UtilsAH_GROUP_0_.
		map.UtilsAH_AddTrigger_LOOP(45, map.UtilsAH_AddTrigger_DEPLOY2(0, 3, Wave(), "10,10", 0), 0, 0, 3, false);

		Assert.Equal(new[] { "Timer(45)" }, Find("UtilsAH_GROUP_0_TRIGGER_LOOP").mConditions);
	}

	[Fact]
	public void ConditionalPatrolHandsEachGroupsSpawnTriggerToTheAction()
	{
		RMScript map = LoadScenario();
		List<int> spawns = new List<int>();

		// Two groups are expected, the second starting 15 seconds after the first's 10, hence
		// Timer(25). spawns.Add collects each group's deploy trigger ID in order.
		map.UtilsWA_ConditionalSpawnPatrolLoop(10, 4, Wave(), 2, 15, spawns.Add, new List<string> { "10,10" }, new List<string> { "50,50" }, 60);

		Assert.Equal(new[] { Find("UtilsAH_GROUP_0_TRIGGER_DEPLOY").mID, Find("UtilsAH_GROUP_1_TRIGGER_DEPLOY").mID }, spawns);
		Assert.Equal(new[] { "Timer(25)" }, Find("UtilsAH_GROUP_1_TRIGGER_DELAY").mConditions);
	}

	[Fact]
	public void CampInAreaSpawnsAtItsFactoryAndSendsUnitsToTheTarget()
	{
		RMScript map = LoadScenario();

		// The Barracks factory is expected at the Player2 area's centre, 160,40, and the grouping
		// at 162,43, 2 and 3 meters off it. The spawn trigger stays inactive until the START
		// trigger fires it after 20 seconds.
		int spawn = map.UtilsCA_MakeCampInArea(3, "Barracks", "Spearman", 20, 30, "40,40", new Class("camps"), RandomMap.FindArea("Player2"), 5, 10, "CampTents", 2, 3, false, "CAMP_DONE", 4);

		Unit factory = RandomMap.Units.Single();
		Assert.Equal(("Barracks", 3, 160f, 40f), (factory.mProto, factory.mPlayer, factory.mX, factory.mZ));
		Assert.Equal(new[] { factory.mID }, RandomMap.Armies.Single(a => a.mName == "UtilsCA_CAMPA_0_ARMY_SPAWN").mUnits);
		Assert.Equal(new[] { "UtilsCA_CAMPA_0_GROUPING: CampTents P3 at 162,43 rotation:0" }, RandomMap.Groupings);
		Trigger move = Find("UtilsCA_CAMPA_0_TRIGGER_MOVE");
		Assert.Equal(new[] { "ArmyMove(3, 0, 40,40, true, -1)" }, move.mEffects);
		Trigger trigger = RandomMap.Triggers[spawn];
		Assert.False(trigger.mActive);
		Assert.Equal(new[] { "Timer(30)", "ArmyDistanceToPoint(3, 1, 160,40, <, 10)", "PlayerUnitCount(3, Spearman, <=, 4)", "QuestVarCheck(CAMP_DONE, ==, 0)", "PlayerPopulation(3, <, 180)", "QuestVarCheck(ATTACK_COMPLETE, ==, 0)" }, trigger.mConditions);
		// One Spearman goes into army 0 at the factory's point, then the move trigger sends army 0
		// to 40,40.
		Assert.Equal(new[] { "ArmyDeploy(3, 0, Spearman, 160,40, 1, true)", "FireEvent(" + move.mID + ")" }, trigger.mEffects);
		Assert.Equal(new[] { "Timer(20)" }, Find("UtilsCA_CAMPA_0_TRIGGER_START").mConditions);
		Assert.Equal(new[] { "FireEvent(" + spawn + ")" }, Find("UtilsCA_CAMPA_0_TRIGGER_START").mEffects);
	}

	[Fact]
	public void CampInNullAreaIsNotMade()
	{
		RMScript map = LoadScenario();

		// A null area returns -1 and creates no trigger at all.
		Assert.Equal(-1, map.UtilsCA_MakeCampInArea(3, "Barracks", "Spearman", 0, 30, "40,40", new Class("camps"), null, 0, 0));
		Assert.Empty(RandomMap.Triggers);
	}

	[Fact]
	public void ForcedArmyCampAtLocKeepsMovingAndSpawnsFastWithPriority4()
	{
		RMScript map = LoadScenario();

		// Fractions 0.5 and 0.75 of the 200-meter map place the Tower at 100,150.
		int spawn = map.UtilsCA_MakeCampAtLocForceArmy(4, "Tower", "Archer", 0, 5, "40,40", new Class("camps"), 0.5f, 0.75f, null, 0, 12);

		Unit factory = RandomMap.Units.Single();
		Assert.Equal(("Tower", 4, 100f, 150f), (factory.mProto, factory.mPlayer, factory.mX, factory.mZ));
		Trigger loop = Find("UtilsCA_CAMPL_0_TRIGGER_LOOP");
		// Every 12 seconds this looping trigger sends army 0 to 40,40 again. The first move fires
		// it on arrival.
		Assert.True(loop.mLoop);
		Assert.Equal(new[] { "Timer(12)" }, loop.mConditions);
		Assert.Equal(new[] { "ArmyMove(4, 0, 40,40, true, -1)" }, loop.mEffects);
		Assert.Equal(new[] { "ArmyMove(4, 0, 40,40, true, " + loop.mID + ")" }, Find("UtilsCA_CAMPL_0_TRIGGER_MOVE").mEffects);
		Trigger trigger = RandomMap.Triggers[spawn];
		Assert.Equal(4, trigger.mPriority);
		Assert.True(trigger.mActive);
		Assert.Equal(new[] { "Timer(5)", "ArmyDistanceToPoint(4, 1, 100,150, <, 10)", "PlayerPopulation(4, <, 180)", "QuestVarCheck(ATTACK_COMPLETE, ==, 0)" }, trigger.mConditions);
	}

	[Fact]
	public void CampWithoutFactoryDeploysAtTheMapFraction()
	{
		RMScript map = LoadScenario();

		// An empty factory proto places no unit and drops the distance condition. The deploy point
		// is then 0.25 × 200 = 50 and 0.5 × 200 = 100.
		int spawn = map.UtilsCA_MakeCampAtLoc(4, "", "Archer", 0, 30, "40,40", new Class("camps"), 0.25f, 0.5f);

		Assert.Empty(RandomMap.Units);
		Trigger trigger = RandomMap.Triggers[spawn];
		Assert.Equal(0, trigger.mPriority);
		Assert.Equal(new[] { "Timer(30)", "PlayerPopulation(4, <, 180)", "QuestVarCheck(ATTACK_COMPLETE, ==, 0)" }, trigger.mConditions);
		Assert.Equal("ArmyDeploy(4, 0, Archer, 50,100, 1, true)", trigger.mEffects[0]);
	}
}
