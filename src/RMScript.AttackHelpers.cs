/*
 * Builds enemy attack waves out of chained map triggers. A deploy trigger spawns a group's units
 * into an army at a spawn location. Delay, loop, movement and drop-off triggers are wired to it
 * with FireEvent effects. Trigger names come from m_strGroupPrefix plus a group index, so each
 * group needs its own index. Effects always go to the current trigger, so each method that adds to
 * an existing trigger calls SwitchToTrigger first. The deploy trigger must be created before the
 * triggers that take its ID.
 */
using System.Collections.Generic;

// the unit type and count of one part of a wave
public class UnitDataSet
{
	public string m_strProto;
	public int m_nCount;

	public UnitDataSet(string strProto, int nCount)
	{
		m_strProto = strProto;
		m_nCount = nCount;
	}
}

public partial class RMScript : RandomMap
{
	int m_CurrentGroupIndex = 0;
	int m_CurrentCampIndex = 0;
	/// <summary>
	/// Set by the first UtilsAH_InitAttackManagement call, so later calls create no second init
	/// trigger.
	/// </summary>
	bool m_bAttackManagementInit = false;

	string m_strGroupPrefix = "UtilsAH_GROUP_";

	/******************************************
		UtilsAH: attack helpers
	******************************************/

	public void UtilsAH_InitAttackManagement()
	{
		if(m_bAttackManagementInit)
		{
			return;
		}
		m_bAttackManagementInit = true;

		// Active and run immediately, so ATTACK_COMPLETE is 0 from the start.
		CreateTrigger("UtilsAH_TRIGGER_INIT", true, true);
		TriggerEffect_QuestVarSet("ATTACK_COMPLETE", 0);
	}

	/// <summary>
	/// Creates the group's spawn trigger, active but not run immediately, with one ArmyDeploy
	/// effect per UnitDataSet, all into armyID at strSpawnLoc. An empty list gives a trigger with
	/// no effects. The returned ID is the spawnTrigID that the DELAY, LOOP and MOVEMENT methods
	/// expect.
	/// </summary>
	public int UtilsAH_AddTrigger_DEPLOY2(int armyID, int nPlayer, List<UnitDataSet> UnitData, string strSpawnLoc, int groupIndex)
	{
		int trigID = CreateTrigger(m_strGroupPrefix + groupIndex + "_TRIGGER_DEPLOY", true, false);
		foreach(UnitDataSet data in UnitData)
		{
			TriggerEffect_ArmyDeploy(nPlayer, armyID, data.m_strProto, strSpawnLoc, data.m_nCount, "true");
		}
		return trigID;
	}

	// the spawn trigger waits until the delay trigger fires it
	public void UtilsAH_AddTrigger_DELAY(float nDelay, int spawnTrigID, int groupIndex)
	{
		SwitchToTrigger(spawnTrigID);
		// The spawn trigger is switched off, so the first wave waits for the delay trigger's
		// FireEvent.
		SetTriggerActive(false);

		// The new delay trigger is active and stays current, so the Timer condition and the
		// FireEvent land on it.
		CreateTrigger(m_strGroupPrefix + groupIndex + "_TRIGGER_DELAY", true, false);
		TriggerCondition_Timer(nDelay);
		TriggerEffect_FireEvent(spawnTrigID);
	}

	// each spawn starts the loop trigger, which fires the spawn again after the interval
	public void UtilsAH_AddTrigger_LOOP(float interval, int spawnTrigID, int groupIndex, int armyID, int nPlayer, bool bLoopArmyCheck)
	{
		// Created inactive, it runs only when the spawn trigger fires it. It then waits interval
		// seconds and fires the spawn again.
		int loopTrigID = CreateTrigger(m_strGroupPrefix + groupIndex + "_TRIGGER_LOOP", false, false);
		TriggerCondition_Timer(interval);
		if(bLoopArmyCheck)
		{
			// The next wave also waits until the army has no units left.
			TriggerCondition_ArmyUnitCount(nPlayer, armyID, "==", 0);
		}
		TriggerEffect_FireEvent(spawnTrigID);

		// Back on the spawn trigger, this closes the cycle: spawn fires loop, and loop fires
		// spawn.
		SwitchToTrigger(spawnTrigID);
		TriggerEffect_FireEvent(loopTrigID);
	}

	// one move a target location, each firing the next on arrival; a patrol ends back at its spawn location
	public int UtilsAH_AddTrigger_MOVEMENT(int armyID, int nPlayer, List<string> TargetLocList, bool bPatrol, int spawnTrigID, int groupIndex, string strSpawnLoc, bool bDropOff)
	{
		// A copy, so adding the spawn location leaves the caller's list unchanged.
		List<string> locList = new List<string>(TargetLocList);
		if(bPatrol && !bDropOff)
		{
			locList.Add(strSpawnLoc);
		}

		int moveTrigID = -1;
		// Built from the last location backwards, so each trigger knows the ID of the one after
		// it. Example: a patrol from 10,10 over 50,50 and 90,90 makes MOVE2 (to 10,10) with -1,
		// MOVE1 firing MOVE2, and MOVE0 firing MOVE1.
		for(int i = locList.Count - 1; i >= 0; i--)
		{
			int nextTrigID = moveTrigID;
			moveTrigID = CreateTrigger(m_strGroupPrefix + groupIndex + "_TRIGGER_MOVE" + i, false, false);
			TriggerEffect_ArmyMove(nPlayer, armyID, locList[i], "true", nextTrigID);
		}

		// After the loop, moveTrigID is MOVE0, the first move. If locList is empty it stays -1,
		// and that is what gets fired and returned.
		SwitchToTrigger(spawnTrigID);
		TriggerEffect_FireEvent(moveTrigID);
		return moveTrigID;
	}

	/// <summary>
	/// Once armyID is within 10 of strDropLoc, deploys the drop-off units into dropOffArmyID there
	/// and sends them to strAttackLoc. The trigger is inactive until moveTrigID fires it.
	/// </summary>
	public void UtilsAH_AddTrigger_DROPOFF(int armyID, int dropOffArmyID, int nPlayer, List<UnitDataSet> DropOffUnitData, string strDropLoc, string strAttackLoc, int moveTrigID, int groupIndex)
	{
		int dropTrigID = CreateTrigger(m_strGroupPrefix + groupIndex + "_TRIGGER_DROPOFF", false, false);
		TriggerCondition_ArmyDistanceToPoint(nPlayer, armyID, strDropLoc, "<", 10);
		foreach(UnitDataSet data in DropOffUnitData)
		{
			TriggerEffect_ArmyDeploy(nPlayer, dropOffArmyID, data.m_strProto, strDropLoc, data.m_nCount, "true");
		}
		TriggerEffect_ArmyMove(nPlayer, dropOffArmyID, strAttackLoc, "true");

		SwitchToTrigger(moveTrigID);
		TriggerEffect_FireEvent(dropTrigID);
	}

	public void UtilsAH_AddGrouping(int playerID, string strGrouping, float meterX, float meterZ, string prefix, int index, bool bRotate)
	{
		float rotation = 0;
		// With bRotate, the rotation is a whole number of degrees from 0 to 359; otherwise it is
		// 0.
		if(bRotate)
		{
			rotation = RandInt(0, 359);
		}
		PlaceGrouping(playerID, strGrouping, meterX, meterZ, prefix + index + "_GROUPING", rotation);
	}

	public string UtilsAH_ConvertAreaToTriggerString(string strAreaName)
	{
		Area area = FindArea(strAreaName);
		// Example: an area centred at 160,40 gives "160,40".
		return GetTriggerLocationString(area.mCenterX, area.mCenterZ);
	}
}
