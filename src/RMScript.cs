/*
 * Builds enemy spawning on top of a scenario-based random map, and sets the map up from scenario
 * variables. Wave helpers pick a random spawn location per group and hand it to Core_SpawnGroup,
 * which builds a chain of deploy, delay or loop, movement and optional drop-off triggers. Camp
 * helpers place a factory object, or use a bare location, and build a repeating spawn trigger that
 * deploys one unit per firing, plus optional move, loop and start-delay triggers. The group and
 * camp helpers share the counters m_CurrentGroupIndex and m_CurrentCampIndex, which keep trigger
 * and army names unique, so each call must finish before the next one begins. Main loads the
 * scenario, reads the player IDs and difficulty flags, and then runs PostInitSetup, which applies
 * difficulty changes and, on legendary, may start the generals attack.
 */
using System;
using System.Collections.Generic;

public partial class RMScript : RandomMap
{
	/// <summary>
	/// Spawns nGroupCount groups, each at a location drawn at random from SpawnLocList, and calls
	/// ConditionalAction with each group's spawn trigger ID so the caller can attach more
	/// conditions or effects to that trigger.
	/// </summary>
	public int UtilsWA_ConditionalSpawnPatrolLoop(float nDelay, int nPlayer, List<UnitDataSet> UnitData, int nGroupCount, float nGroupInterval, Action<int> ConditionalAction, List<string> SpawnLocList, List<string> PatrolLocList, float WaveLoopInterval)
	{
		int ret_spawnTrigID = 0;

		for(int i = 0; i < nGroupCount; i++)
		{
			// Groups are staggered in time from nDelay. For example, nDelay 10, nGroupInterval 30
			// and nGroupCount 3 give delays of 10, 40 and 70.
			float delay = nDelay + (nGroupInterval * i);

			// SpawnLocList must hold at least one entry, because indexing an empty list throws
			// whatever RandInt returns.
			int count = SpawnLocList.Count;
			int iIndex = RandInt(0, count-1);
			string spawnLoc = SpawnLocList[iIndex];

			// Each group is set to patrol PatrolLocList with the loop army check, gets no
			// drop-off, and gets a new army because -1 is passed as the predefined army ID.
			ret_spawnTrigID = Core_SpawnGroup(delay, nPlayer, UnitData, spawnLoc, PatrolLocList, WaveLoopInterval, true, true, null, null, null, -1);

			// A null callback is allowed. The groups are still spawned, just without extra setup.
			if(ConditionalAction != null)
			{
				ConditionalAction(ret_spawnTrigID);
			}
		}

		// Only the last group's trigger ID comes back. It is 0 when nGroupCount is 0 or negative,
		// since the loop never runs.
		return ret_spawnTrigID;
	}

	/// <summary>
	/// Single-group form: one group with no stagger interval, so its only delay is nDelay.
	/// </summary>
	public int UtilsWA_SpawnPatrolLoop(float nDelay, int nPlayer, List<UnitDataSet> UnitData, List<string> SpawnLocList, List<string> PatrolLocList, float WaveLoopInterval)
	{
		return UtilsWA_SpawnPatrolLoop(nDelay, nPlayer, UnitData, 1, 0, SpawnLocList, PatrolLocList, WaveLoopInterval);
	}

    /// <summary>
    /// Same loop as the conditional version, without a callback. The random location choice and
    /// staggered delay work the same way, and the return value is the last group's spawn trigger
    /// ID.
    /// </summary>
    public int UtilsWA_SpawnPatrolLoop(float nDelay, int nPlayer, List<UnitDataSet> UnitData, int nGroupCount, float nGroupInterval, List<string> SpawnLocList, List<string> PatrolLocList, float WaveLoopInterval)
	{
		int ret_spawnTrigID = 0;

		for(int i = 0; i < nGroupCount; i++)
		{
			float delay = nDelay + (nGroupInterval * i);

			int count = SpawnLocList.Count;
			int iIndex = RandInt(0, count-1);
			string spawnLoc = SpawnLocList[iIndex];

			ret_spawnTrigID = Core_SpawnGroup(delay, nPlayer, UnitData, spawnLoc, PatrolLocList, WaveLoopInterval, true, true, null, null, null, -1);
		}

		return ret_spawnTrigID;
	}

	/// <summary>
	/// Builds the trigger chain for one spawned group and returns the ID of its deploy trigger. The
	/// deploy trigger comes first, then its timing (a delay, a delay plus loop, or a timer), then
	/// movement, which receives the spawn trigger ID, and, when all drop-off data is given, a
	/// drop-off step that receives the movement trigger ID.
	/// </summary>
	private int Core_SpawnGroup(float nDelay, int nPlayer, List<UnitDataSet> UnitData, string strSpawnLoc, List<string> TargetLocList, float nWaveLoopInterval, bool bLoopArmyCheck, bool bPatrol, List<UnitDataSet> DropOffUnitData, string strDropLoc, string strAttackLoc, int PredefinedArmyID)
	{
		// Runs on every group, before any army or trigger is created for it.
		UtilsAH_InitAttackManagement();

		// A PredefinedArmyID of 0 or more reuses an existing army. Only a negative value creates a
		// new army, named with the current group index.
		int armyID = PredefinedArmyID;
		if(armyID < 0)
		{
			armyID = CreateArmy(nPlayer, "Enemy_SpawnedUnits_" + m_CurrentGroupIndex);
		}
		// The deploy trigger is created before the timing triggers because they all take its ID.
		int spawnTrigID = UtilsAH_AddTrigger_DEPLOY2(armyID, nPlayer, UnitData, strSpawnLoc, m_CurrentGroupIndex);

		// Patrol groups with no loop interval get only a start delay. Any positive loop interval
		// adds a loop trigger after the delay, whether or not the group patrols.
		if(bPatrol && nWaveLoopInterval <= 0)
		{
			// only a delay is needed
			UtilsAH_AddTrigger_DELAY(nDelay, spawnTrigID, m_CurrentGroupIndex);
		}
		else if(nWaveLoopInterval > 0)
		{
			UtilsAH_AddTrigger_DELAY(nDelay, spawnTrigID, m_CurrentGroupIndex);
			UtilsAH_AddTrigger_LOOP(nWaveLoopInterval, spawnTrigID, m_CurrentGroupIndex, armyID, nPlayer, bLoopArmyCheck);
		}
		else if(nDelay > 0)
		{
			// Without patrol or loop, no delay trigger is made. Instead the timer condition is put
			// on the deploy trigger itself, which is why it is switched to first. When nDelay is 0
			// or less, no timing is added at all.
			SwitchToTrigger(spawnTrigID);
			TriggerCondition_Timer(nDelay);
		}

		bool bDropOff = false;
		// Drop-off is enabled only when the unit data, drop location and attack location are all
		// non-null. A missing one silently turns drop-off off.
		if(DropOffUnitData != null && strDropLoc != null && strAttackLoc != null)
		{
			bDropOff = true;
		}

		// bDropOff is passed to the movement step so it knows a drop-off will follow. The returned
		// trigger ID becomes the anchor for the drop-off trigger.
		int moveTrigID = UtilsAH_AddTrigger_MOVEMENT(armyID, nPlayer, TargetLocList, bPatrol, spawnTrigID, m_CurrentGroupIndex, strSpawnLoc, bDropOff);

		if(bDropOff)
		{
			// Dropped-off units go into their own army, separate from the army that carried them.
			int dropOffArmyID = CreateArmy(nPlayer, "Enemy_DropOffUnits_" + m_CurrentGroupIndex);

			UtilsAH_AddTrigger_DROPOFF(armyID, dropOffArmyID, nPlayer, DropOffUnitData, strDropLoc, strAttackLoc, moveTrigID, m_CurrentGroupIndex);
		}

		// Moves to the next group index only after every name for this group has been built. The
		// returned spawn trigger ID belongs to the group just built.
		m_CurrentGroupIndex++;
		return spawnTrigID;
	}

	/******************************************
		UtilsCA_MakeCampInArea
	******************************************/

	public int UtilsCA_MakeCampInArea(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, Area spawnArea, float nEdgeDist, float nClassDist, string strCampGrouping, float offsetX, float offsetZ, bool bRotate, string strReqQuestVar, int MaintainCount, int nPredefinedArmyID)
	{
		// These overloads fill the unused camp options with neutral values (null grouping and
		// quest variable, zero offsets, no rotation, MaintainCount -1) and pass bForceArmy false,
		// so the in-area loop trigger is never built through them. Every form here forwards to
		// Core_MakeCampInArea.
		return Core_MakeCampInArea(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, spawnArea, nEdgeDist, nClassDist, strCampGrouping, offsetX, offsetZ, bRotate, strReqQuestVar, MaintainCount, nPredefinedArmyID);
	}

	public int UtilsCA_MakeCampInArea(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, Area spawnArea, float nEdgeDist, float nClassDist, string strCampGrouping, float offsetX, float offsetZ, bool bRotate, string strReqQuestVar, int MaintainCount)
	{
		return Core_MakeCampInArea(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, spawnArea, nEdgeDist, nClassDist, strCampGrouping, offsetX, offsetZ, bRotate, strReqQuestVar, MaintainCount, -1);
    }

    public int UtilsCA_MakeCampInArea(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, Area spawnArea, float nEdgeDist, float nClassDist, string strCampGrouping, float offsetX, float offsetZ, bool bRotate)
	{
		return Core_MakeCampInArea(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, spawnArea, nEdgeDist, nClassDist, strCampGrouping, offsetX, offsetZ, bRotate, null, -1, -1);
	}

	public int UtilsCA_MakeCampInArea(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, Area spawnArea, float nEdgeDist, float nClassDist, string strReqQuestVar, int MaintainCount)
	{
		return Core_MakeCampInArea(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, spawnArea, nEdgeDist, nClassDist, null, 0, 0, false, strReqQuestVar, MaintainCount, -1);
	}

	public int UtilsCA_MakeCampInArea(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, Area spawnArea, float nEdgeDist, float nClassDist)
	{
		return Core_MakeCampInArea(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, spawnArea, nEdgeDist, nClassDist, null, 0, 0, false, null, -1, -1);
	}

	public int UtilsCA_MakeCampAtLoc(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, float locX, float locZ, string strCampGrouping, float offsetX, float offsetZ, bool bRotate, string strReqQuestVar, int MaintainCount, List<Constraint> factoryConstraints, float minFactoryDistance, float maxFactoryDistance, int nPredefinedArmyID)
	{
		// The at-location overloads pass 19 as the loop delay, which only matters when bForceArmy
		// is true. A null constraint list and min/max distances of 0 are the defaults when those
		// are omitted.
		return Core_MakeCampAtLoc(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, locX, locZ, strCampGrouping, offsetX, offsetZ, bRotate, strReqQuestVar, MaintainCount, factoryConstraints, minFactoryDistance, maxFactoryDistance, 19, nPredefinedArmyID);
	}

	public int UtilsCA_MakeCampAtLoc(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, float locX, float locZ, string strCampGrouping, float offsetX, float offsetZ, bool bRotate, string strReqQuestVar, int MaintainCount, List<Constraint> factoryConstraints, float minFactoryDistance, float maxFactoryDistance)
	{
		return Core_MakeCampAtLoc(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, locX, locZ, strCampGrouping, offsetX, offsetZ, bRotate, strReqQuestVar, MaintainCount, factoryConstraints, minFactoryDistance, maxFactoryDistance, 19, -1);
	}

	public int UtilsCA_MakeCampAtLoc(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, float locX, float locZ, string strCampGrouping, float offsetX, float offsetZ, bool bRotate, string strReqQuestVar, int MaintainCount, List<Constraint> factoryConstraints)
	{
		return Core_MakeCampAtLoc(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, locX, locZ, strCampGrouping, offsetX, offsetZ, bRotate, strReqQuestVar, MaintainCount, factoryConstraints, 0, 0, 19, -1);
	}

	public int UtilsCA_MakeCampAtLoc(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, float locX, float locZ, string strCampGrouping, float offsetX, float offsetZ, bool bRotate, string strReqQuestVar, int MaintainCount)
	{
		return Core_MakeCampAtLoc(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, locX, locZ, strCampGrouping, offsetX, offsetZ, bRotate, strReqQuestVar, MaintainCount, null, 0, 0, 19, -1);
	}

	public int UtilsCA_MakeCampAtLoc(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, float locX, float locZ, string strCampGrouping, float offsetX, float offsetZ, bool bRotate)
	{
		return Core_MakeCampAtLoc(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, locX, locZ, strCampGrouping, offsetX, offsetZ, bRotate, null, -1, null, 0, 0, 19, -1);
	}

	public int UtilsCA_MakeCampAtLoc(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, float locX, float locZ, string strReqQuestVar, int MaintainCount)
	{
		return Core_MakeCampAtLoc(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, locX, locZ, null, 0, 0, false, strReqQuestVar, MaintainCount, null, 0, 0, 19, -1);
	}

	public int UtilsCA_MakeCampAtLoc(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, float locX, float locZ)
	{
		return Core_MakeCampAtLoc(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, false, cSpawnerClass, locX, locZ, null, 0, 0, false, null, -1, null, 0, 0, 19, -1);
	}

	public int UtilsCA_MakeCampAtLocForceArmy(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, float locX, float locZ, string strReqQuestVar, int MaintainCount)
	{
		// Force-army variant: bForceArmy true adds a repeating trigger that keeps re-issuing the
		// move order to strTargetLoc every 19 units of the timer, as long as a target location is
		// given.
		return Core_MakeCampAtLoc(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, true, cSpawnerClass, locX, locZ, null, 0, 0, false, strReqQuestVar, MaintainCount, null, 0, 0, 19, -1);
	}

	public int UtilsCA_MakeCampAtLocForceArmy(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, Class cSpawnerClass, float locX, float locZ, string strReqQuestVar, int MaintainCount, float nLoopDelay)
	{
		// Same as the previous variant, but the re-issue interval comes from nLoopDelay instead of
		// the fixed 19.
		return Core_MakeCampAtLoc(playerID, strFactoryUnit, strDeployUnit, nStartDelay, nSpawnInterval, strTargetLoc, true, cSpawnerClass, locX, locZ, null, 0, 0, false, strReqQuestVar, MaintainCount, null, 0, 0, nLoopDelay, -1);
	}

	private int Core_MakeCampInArea(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, bool bForceArmy, Class cSpawnerClass, Area spawnArea, float nEdgeDist, float nClassDist, string strCampGrouping, float offsetX, float offsetZ, bool bRotate, string strReqQuestVar, int MaintainCount, int nPredefinedArmyID)
	{
		// A camp in an area needs both an area and a factory unit. Without either, nothing is
		// created, the camp index is not advanced, and -1 is returned.
		if(spawnArea == null || string.IsNullOrEmpty(strFactoryUnit))
		{
			return -1;
		}

		float meterCampX = 0;
		float meterCampZ = 0;
		string prefix = "UtilsCA_CAMPA_";
		string true_bool = "true";
		string strCampHomeLoc = null;

		int trig_firstSpawn = -1;
		int trig_move = -1;
		int army_spawned = -1;

		// Deployed units join nPredefinedArmyID when it is anything other than -1. Any other
		// negative value is used as given.
		int army_deploy = nPredefinedArmyID;
		if(army_deploy == -1)
		{
			army_deploy = CreateArmy(playerID, prefix + m_CurrentCampIndex + "_ARMY_DEPLOY");
		}

		// The factory object takes its name from the camp index, so two camps built with the same
		// index would collide.
		ObjectDef campCenterObjDef = new ObjectDef(prefix + m_CurrentCampIndex + "_FACTORY");
		campCenterObjDef.AddItem(strFactoryUnit, 1, 0);
		campCenterObjDef.AddToClass(cSpawnerClass);

		// The edge and class distance constraints are added only for positive distances. The class
		// constraint keeps this factory away from other members of cSpawnerClass, which it joins
		// itself.
		if(nEdgeDist > 0)
		{
			Constraint objDef_edgeConstraint = new EdgeDistanceConstraint(prefix + m_CurrentCampIndex + "_EDGE", spawnArea, nEdgeDist);
			campCenterObjDef.AddConstraint(objDef_edgeConstraint);
		}
		if(nClassDist > 0)
		{
			Constraint objDef_classConstraint = new ClassDistanceConstraint(prefix + m_CurrentCampIndex + "_CLASS", cSpawnerClass, nClassDist);
			campCenterObjDef.AddConstraint(objDef_classConstraint);
		}

		// Places one factory for playerID somewhere inside spawnArea that meets the constraints
		// added above.
		campCenterObjDef.PlaceInArea(playerID, spawnArea, 1);

		// The camp's home location is read back from where the factory was actually placed,
		// because placement in an area picks the point.
		GetUnitPosition(campCenterObjDef.GetUnitPlacedOfPlayer(playerID), out meterCampX, out meterCampZ);

		strCampHomeLoc = GetTriggerLocationString(meterCampX, meterCampZ);

		// The factory goes into its own army, so the spawn trigger can test whether it still
		// stands near home.
		army_spawned = CreateArmy(playerID, prefix + m_CurrentCampIndex + "_ARMY_SPAWN");
		AddUnitsToArmy(playerID, army_spawned, campCenterObjDef.mID);

		if(!string.IsNullOrEmpty(strCampGrouping))
		{
			// The grouping is placed at the factory position plus the offsets. For example, a
			// factory at (100, 50) with offsets (5, -5) puts it at (105, 45).
			UtilsAH_AddGrouping(playerID, strCampGrouping, meterCampX + offsetX, meterCampZ + offsetZ, prefix, m_CurrentCampIndex, bRotate);
		}

		if(!string.IsNullOrEmpty(strTargetLoc))
		{
			if(bForceArmy)
			{
				// This looping move trigger is created with a fixed timer of 19 units, and its ID
				// is not kept.
				CreateTrigger(prefix + m_CurrentCampIndex + "_TRIGGER_LOOP", false, false, true);
				TriggerCondition_Timer(19);
				TriggerEffect_ArmyMove(playerID, army_deploy, strTargetLoc, true_bool);
			}

			// The move trigger is created without starting. The spawn trigger fires it after each
			// deploy, so new units head to strTargetLoc.
			trig_move = CreateTrigger(prefix + m_CurrentCampIndex + "_TRIGGER_MOVE", false, false);
			TriggerEffect_ArmyMove(playerID, army_deploy, strTargetLoc, true_bool);
		}

		// The spawn trigger repeats every nSpawnInterval while all of the conditions added after
		// it hold. Every condition and effect call that follows attaches to it.
		trig_firstSpawn = CreateTrigger(prefix + m_CurrentCampIndex + "_TRIGGER_SPAWN", true, false, true);
		TriggerCondition_Timer(nSpawnInterval);

		if(army_spawned > -1)
		{
			// Spawning stops once the factory army is no longer within 10 of the camp home, for
			// example after it has been destroyed or moved.
			TriggerCondition_ArmyDistanceToPoint(playerID, army_spawned, strCampHomeLoc, "<", 10);
		}

		if(MaintainCount > 0)
		{
			// With MaintainCount 5, this check uses <=, so it still passes when the player already
			// has exactly 5 deploy units. A MaintainCount of 0 or less adds no cap.
			TriggerCondition_PlayerUnitCount(playerID, strDeployUnit, "<=", MaintainCount);
		}

		if(!string.IsNullOrEmpty(strReqQuestVar))
		{
			// When a quest variable is named, spawning runs only while it equals 0.
			TriggerCondition_QuestVarCheck(strReqQuestVar, "==", 0);
		}

		// These two conditions apply to every camp: the player's population must stay under 180,
		// and the ATTACK_COMPLETE quest variable must still be 0.
		TriggerCondition_PlayerPopulation(playerID, "<", 180);
		TriggerCondition_QuestVarCheck("ATTACK_COMPLETE", "==", 0);

		// create deployment for unit

		TriggerEffect_ArmyDeploy(playerID, army_deploy, strDeployUnit, strCampHomeLoc, 1, true_bool);

		// activate more triggers
		if(trig_move > -1)
		{
			// Each spawn firing also fires the move trigger, so every newly deployed unit receives
			// the move order.
			TriggerEffect_FireEvent(trig_move);
		}

		if(nStartDelay > 0)
		{
			// With a start delay, the spawn trigger starts inactive. A one-shot start trigger
			// fires it after nStartDelay, and from then on it repeats on its own interval.
			SetTriggerActive(false);
			CreateTrigger(prefix + m_CurrentCampIndex + "_TRIGGER_START", true, false);
			TriggerCondition_Timer(nStartDelay);
			TriggerEffect_FireEvent(trig_firstSpawn);
		}

		// The index advances only on success, after every camp name has been built. The returned
		// spawn trigger ID lets callers chain more logic onto it.
		m_CurrentCampIndex++;
		return trig_firstSpawn;
	}

	// fractions for the center of the envelope to be defined at loc (x, z) in fractions of the map size
	private int Core_MakeCampAtLoc(int playerID, string strFactoryUnit, string strDeployUnit, float nStartDelay, float nSpawnInterval, string strTargetLoc, bool bForceArmy, Class cSpawnerClass, float locX, float locZ, string strCampGrouping, float offsetX, float offsetZ, bool bRotate, string strReqQuestVar, int MaintainCount, List<Constraint> factoryConstraints, float minFactoryDistance, float maxFactoryDistance, float nLoopDelay, int nPredefinedArmyID)
	{
		// Unlike the area version, the factory here is optional. Without one, the camp home is
		// placed directly at the given position, and the spawn trigger skips the factory-distance
		// condition because army_spawned stays -1.
		float meterCampX = 0;
		float meterCampZ = 0;
		string prefix = "UtilsCA_CAMPL_";
		string true_bool = "true";
		string strCampHomeLoc = null;

		int trig_moveMaintain = -1;
		int trig_move = -1;
		int trig_firstSpawn = -1;
		int army_spawned = -1;

		int army_deploy = nPredefinedArmyID;
		if(army_deploy == -1)
		{
			army_deploy = CreateArmy(playerID, prefix + m_CurrentCampIndex + "_ARMY_DEPLOY");
		}

		// With a factory, locX and locZ go to PlaceAtLoc as given, together with the min/max
		// distance limits and any extra constraints. The home location then comes from where the
		// unit was actually placed.
		if(!string.IsNullOrEmpty(strFactoryUnit))
		{
			ObjectDef campCenterObjDef = new ObjectDef(prefix + m_CurrentCampIndex + "_FACTORY");
			campCenterObjDef.AddItem(strFactoryUnit, 1, 0);

			campCenterObjDef.SetMinDistance(minFactoryDistance);
			campCenterObjDef.SetMaxDistance(maxFactoryDistance);

			campCenterObjDef.AddToClass(cSpawnerClass);

			if(factoryConstraints != null)
			{
				foreach(Constraint c in factoryConstraints)
				{
					campCenterObjDef.AddConstraint(c);
				}
			}

			campCenterObjDef.PlaceAtLoc(playerID, locX, locZ, 1);
			GetUnitPosition(campCenterObjDef.GetUnitPlacedOfPlayer(playerID), out meterCampX, out meterCampZ);

			strCampHomeLoc = GetTriggerLocationString(meterCampX, meterCampZ);

			// define trigger conditions based on spawned unit
			army_spawned = CreateArmy(playerID, prefix + m_CurrentCampIndex + "_ARMY_SPAWN");
			AddUnitsToArmy(playerID, army_spawned, campCenterObjDef.mID);
		}
		else
		{
			// Without a factory, locX and locZ are converted from map fractions to meters, so 0.5
			// maps to the middle of that axis.
			meterCampX = XFractionToMeters(locX);
			meterCampZ = ZFractionToMeters(locZ);

			strCampHomeLoc = GetTriggerLocationString(meterCampX, meterCampZ);
		}

		if(!string.IsNullOrEmpty(strCampGrouping))
		{
			UtilsAH_AddGrouping(playerID, strCampGrouping, meterCampX + offsetX, meterCampZ + offsetZ, prefix, m_CurrentCampIndex, bRotate);
		}

		if(!string.IsNullOrEmpty(strTargetLoc))
		{
			if(bForceArmy)
			{
				// The looping re-issue trigger's ID is kept here and passed to the one-shot move
				// effect below.
				trig_moveMaintain = CreateTrigger(prefix + m_CurrentCampIndex + "_TRIGGER_LOOP", false, false, true);
				TriggerCondition_Timer(nLoopDelay);
				TriggerEffect_ArmyMove(playerID, army_deploy, strTargetLoc, true_bool);
			}

			trig_move = CreateTrigger(prefix + m_CurrentCampIndex + "_TRIGGER_MOVE", false, false);
			// trig_moveMaintain is -1 unless bForceArmy is set with a target location.
			TriggerEffect_ArmyMove(playerID, army_deploy, strTargetLoc, true_bool, trig_moveMaintain);
		}

		trig_firstSpawn = CreateTrigger(prefix + m_CurrentCampIndex + "_TRIGGER_SPAWN", true, false, true);


		// Fast spawners, with an interval of 5 or less, get trigger priority 4. This is set on the
		// spawn trigger before its conditions are added.
		if(nSpawnInterval <= 5)
		{
			SetTriggerPriority(4);
		}

		TriggerCondition_Timer(nSpawnInterval);

		if(army_spawned > -1)
		{
			TriggerCondition_ArmyDistanceToPoint(playerID, army_spawned, strCampHomeLoc, "<", 10);
		}

		if(MaintainCount > 0)
		{
			// Here the check is strict: with MaintainCount 5, spawning stops once the player has 5
			// deploy units. The area version uses <=.
			TriggerCondition_PlayerUnitCount(playerID, strDeployUnit, "<", MaintainCount);
		}
		
		if(!string.IsNullOrEmpty(strReqQuestVar))
		{
			TriggerCondition_QuestVarCheck(strReqQuestVar, "==", 0);
		}

		// The same population cap and ATTACK_COMPLETE gate as the area version.
		TriggerCondition_PlayerPopulation(playerID, "<", 180);
		TriggerCondition_QuestVarCheck("ATTACK_COMPLETE", "==", 0);

		// create deployment for unit
		TriggerEffect_ArmyDeploy(playerID, army_deploy, strDeployUnit, strCampHomeLoc, 1, true_bool);

		if(trig_move > -1)
		{
			TriggerEffect_FireEvent(trig_move);
		}

		if(nStartDelay > 0)
		{
			// SetTriggerActive works on the current trigger, which is still the spawn trigger, so
			// this must run before the start trigger is created.
			SetTriggerActive(false);
			CreateTrigger(prefix + m_CurrentCampIndex + "_TRIGGER_START", true, false);
			TriggerCondition_Timer(nStartDelay);
			TriggerEffect_FireEvent(trig_firstSpawn);
		}

		// The at-location and in-area camps share m_CurrentCampIndex. Only their prefixes (CAMPL
		// versus CAMPA) tell their names apart.
		m_CurrentCampIndex++;
		return trig_firstSpawn;
	}

	/******************************************
		Main setup
	******************************************/

	public override void Main()
	{
		// Order matters: pre-init runs first, then the flags are read, then the scenario is
		// loaded, and PostInitSetup runs last, after the player IDs are known.
		UtilsGT_PreInit();

		SetStatusText("",0.01f);
		// Missing map variables fall back to false, so the default is a first, normal-difficulty
		// run.
		_bIsRepeat = VariableGet<bool>("IsREPEAT", false);
		_bIsElite = VariableGet<bool>("bIsELITE", false);
		_bIsLegendary = VariableGet<bool>("IsLEGENDARY", false);

		string sPath = VariableGet<string>("scenarioFile", "");
		// Without a scenario path, setup stops here with a failure status, and none of the steps
		// below run.
		if (string.IsNullOrEmpty(sPath))
		{
			SetStatusText("Failed to load. Invalid scenarioFile.", 1);
			return;
		}

		PreInitSetup();

		GetTerrain("Greek Inland");

		InitializeFromScenario(sPath);

		SetSkipBeautify(true);
		Class classQuestTargets = new Class("questTargets");
		Class classNuggets = new Class("nuggets");
		// Builds the distance constraints for quest targets (30) and nuggets (5).
		new ClassDistanceConstraint("quest target constraint", classQuestTargets, 30);
        new ClassDistanceConstraint("avoidNuggets", classNuggets, 5);

		// The placed object set is kept so that the generals attack can later pull its ice king
		// entries out of it.
		_questCreatedContent = PlaceExternalObjects(classQuestTargets, 0);

		UtilsGT_Init();

		_mainPlayerId = VariableGet<int>("MainPlayerID", -1);
		if (_mainPlayerId == -1)
		{
			Info("No MainPlayerID specified, defaulting to 1");
			_mainPlayerId = 1;
		}

		_coopPlayerId = VariableGet<int>("CoopPlayerID", -1);
		// The map counts as co-op only when a co-op player ID is given and that player is human.
		// An AI in that slot does not count.
		_isMapCoop = _coopPlayerId != -1 && IsPlayerHuman(_coopPlayerId);

		PostInitSetup();

		SetStatusText("Done.", 1f);
	}

	void PreInitSetup()
	{
	}

	void PostInitSetup()
	{
		// Logs the settings in use. The co-op player ID is added only when the map is co-op.
		if (_isMapCoop)
		{
			Info
			(
				"MAP SETTINGS: bIsREPEAT:[" + _bIsRepeat.ToString() +
				"], bIsELITE:[" + _bIsElite.ToString() +
				"], bIsLEGENDARY:[" + _bIsLegendary.ToString() +
				"], region:[" + region +
				"], MainPlayerID:[" + _mainPlayerId +
				"], CoopPlayerID:[" + _coopPlayerId + "]"
			);
		}
		else
		{
			Info
			(
				"MAP SETTINGS: bIsREPEAT:[" + _bIsRepeat.ToString() +
				"], bIsELITE:[" + _bIsElite.ToString() +
				"], bIsLEGENDARY:[" + _bIsLegendary.ToString() +
				"], region:[" + region +
				"], MainPlayerID:[" + _mainPlayerId + "]"
			);
		}

        // Common setup runs before the custom difficulty changes, and both use the same three
        // flags.
        CommonMapSetup(_bIsRepeat, _bIsElite, _bIsLegendary);
		SetCustomUnitDifficulty(_bIsLegendary);

        //Generals attacking
		if(_bIsLegendary) {
			// Generals attack only on legendary, and only when GeneralsPlayerID is greater than 0.
			// Its start time defaults to 2100 when GeneralsTime is not set.
			int generalsPlayerId = VariableGet<int>( "GeneralsPlayerID", 0);
			bool bEconNerf = VariableGet<bool>( "bEconNerf", false);

			if (generalsPlayerId > 0)
			{
				float thisGeneralsTime = VariableGet<float>( "GeneralsTime", 2100);
                GeneralsAttack(_questCreatedContent, thisGeneralsTime, bEconNerf, generalsPlayerId, 1);
			}
        }
        else {
            // On non-legendary maps, a nugget-checker trigger is created instead, and it sets the
            // CYPRUS_NUGGET_DEFENDERS quest variable to 1.
            CreateTrigger("CYPRUS_NUGGET_CHECKER", true, true, false, 4, false, false);
			TriggerEffect_QuestVarSet("CYPRUS_NUGGET_DEFENDERS", 1);
        }
	}

	void SetCustomUnitDifficulty(bool isLegendary)
    {
        // Runs for players 1 through cNumberPlayers - 1, and changes only players that are not
        // human.
        for(int p = 1; p < cNumberPlayers; p++)
        {
            if(IsPlayerHuman(p) == false)
            {
                //towers
                if (isLegendary)
                {
                    // On legendary, every AI player's winter guard towers get changed health and
                    // ranged damage.
                    UtilsCT_ModifyUnitHealth(p, "Gn_Bldg_WinterGuardTower", 5000, 0);
                    UtilsCT_ModifyUnitRangedDPS(p, "Gn_Bldg_WinterGuardTower", 0, 0.50f, 0.50f, 0.50f);
                }

                //npcs
                if (isLegendary)
                {
                    // Legendary skips the tiered NPC changes, so legendary AI players get only the
                    // tower changes, and other difficulties get only the NPC tiers.
                    continue;
                }

                List<string> npcProtos = new List<string>{
                    "NPC_Winter_Unit_IceKing",
                    "NPC_Winter_Unit_AbominableSnowmanFighter"
                };

                // The three arrays are read by tier number through Core_GetArrayValue. Each holds
                // five entries.
                float[] npcHealths = { 50, 100, 150, 200, 250 };
                float[] npcHandBonuses = { 0.18f, 0.18f, 0.27f, 0.55f, 0.7f };
                float[] npcRangedBonuses = { 0.15f, 0.15f, 0.27f, 0.55f, 0.7f };

                int tier = 1;
                // Each step of _gtLevelsPerTier player levels adds one tier. For example, levels 1
                // to 40 with 10 per tier give levels 1, 11, 21 and 31, so tiers 1 to 4.
                for (int curPlayerLevel = _gtStartingPlayerLevel; curPlayerLevel <= _gtMaxPlayerLevel; curPlayerLevel += _gtLevelsPerTier)
                {
                    // The trigger name carries the player and tier so it stays unique. Each tier's
                    // trigger fires once the shared player-tier quest variable reaches that tier.
                    CreateTrigger("P"+p+"_SetCustomUnitDifficulty_"+tier, true, true);
                    TriggerCondition_QuestVarCheck(_gtPlayerTier, ">=", tier);

                    float hp = Core_GetArrayValue(tier, npcHealths);
                    float h = Core_GetArrayValue(tier, npcHandBonuses);
                    float r = Core_GetArrayValue(tier, npcRangedBonuses);

                    foreach (var s in npcProtos)
                    {
                        // Both NPC protounits get the tier's hitpoint value, and the same bonus
                        // against infantry, cavalry and archers, for melee (h) and for ranged (r).
                        TriggerEffect_ModifyProtounit(p, s, ModifyProtoUnitFields.Hitpoints, hp);

                        TriggerEffect_ModifyProtounit(p, s, ModifyProtoUnitFields.HandBonusVsAbstractInfantry, h);
                        TriggerEffect_ModifyProtounit(p, s, ModifyProtoUnitFields.HandBonusVsAbstractCavalry, h);
                        TriggerEffect_ModifyProtounit(p, s, ModifyProtoUnitFields.HandBonusVsAbstractArcher, h);

                        TriggerEffect_ModifyProtounit(p, s, ModifyProtoUnitFields.RangedBonusVsAbstractInfantry, r);
                        TriggerEffect_ModifyProtounit(p, s, ModifyProtoUnitFields.RangedBonusVsAbstractCavalry, r);
                        TriggerEffect_ModifyProtounit(p, s, ModifyProtoUnitFields.RangedBonusVsAbstractArcher, r);
                    }

                    tier += 1;
                }
            }
        }
    }

	/******************************************
		Other
	******************************************/

	//Generals Attacking
	void GeneralsAttack( ExternalObjectSet objSet,  float nDelay,  bool bEconNerf, int nAttackerID, int nTEAM)
	{
		// Every object placed under the key "iceking" is put into one attacking army. The other
		// object keys are left out.
		int genAttackArmy = CreateArmy( nAttackerID, "GENERALS_ATTACK" );

		// add the ice king objects to the army
		foreach (KeyValuePair<string, ObjectDef> ctgObject in objSet.ObjectList)
		{
			if( ctgObject.Key == "iceking" )
			{
				AddUnitsToArmy( nAttackerID, genAttackArmy, ctgObject.Value.mID );
			}
		}


		string strPlayer1Town1loc = UtilsAH_ConvertAreaToTriggerString("Player1");
		string strPlayer2Town1loc = UtilsAH_ConvertAreaToTriggerString("Player2");

		// force move order for army
		int moveTrigger2 = CreateTrigger("GENERALS_ATTACK_MOVE02", false, false);
		TriggerCondition_Timer(7);
		TriggerEffect_ArmyMove(nAttackerID, genAttackArmy, strPlayer2Town1loc, "true");

		int moveTrigger1 = CreateTrigger("GENERALS_ATTACK_MOVE01", false, false);
		TriggerCondition_Timer(7);
		TriggerEffect_ArmyMove(nAttackerID, genAttackArmy, strPlayer1Town1loc, "true", moveTrigger2);

		// The loop trigger restarts the move chain every 73 units of the timer, once the start
		// trigger has fired it.
		int loopTrigger = CreateTrigger("GENERALS_ATTACK_LOOP", false, false, true);
		TriggerCondition_Timer(73);
		TriggerEffect_FireEvent(moveTrigger1);

		// After nDelay, the start trigger turns on the loop, issues the first move chain at once,
		// and sets GENERALS_ATTACK_STARTED.
		RandomMap.CreateTrigger("GENERALS_ATTACK_START");
		TriggerCondition_Timer(nDelay);
		TriggerEffect_FireEvent(loopTrigger);

		// start move order
		TriggerEffect_FireEvent(moveTrigger1);

		TriggerEffect_QuestVarSet("GENERALS_ATTACK_STARTED", 1);

		if( bEconNerf )
		{
			// With the economy nerf on, every player on nTEAM gets a looping trigger that grants
			// negative resource amounts. It runs only after the attack has started and while the
			// attacker has no CyprusGeneral.
			for(int i = 1; i< cNumberPlayers; i++)
			{
				if( GetPlayerTeam(i) == nTEAM)
				{
					// The trigger returned by the grant helper is made current, so that the loop
					// flag and the two conditions below attach to it.
					SwitchToTrigger( UtilsCT_GrantResources( i, -100, -100, -100, -100, 10 ) );
					SetTriggerLoop( true );
					TriggerCondition_PlayerUnitCount( nAttackerID, "CyprusGeneral", "<", 1 );
					TriggerCondition_QuestVarCheck( "GENERALS_ATTACK_STARTED", ">", 0 );
				}
			}
		}
	}
}
