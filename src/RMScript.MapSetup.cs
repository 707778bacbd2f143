/*
 * Adds the map's setup triggers. A run-once trigger stores the player's tier as a quest variable.
 * Timed custom triggers change unit stats or grant resources for a player. A last trigger stores
 * the repeat, elite and legendary settings. UtilsGT_PreInit must run before UtilsGT_Init, which
 * divides by the levels per tier that PreInit sets.
 */
using System;

public partial class RMScript : RandomMap
{
	bool _bIsRepeat;
	bool _bIsElite;
	bool _bIsLegendary;
	ExternalObjectSet _questCreatedContent;
	int _mainPlayerId;
	int _coopPlayerId;
	bool _isMapCoop;

	int _gtStartingPlayerLevel;
	int _gtMaxPlayerLevel;
	int _gtLevelsPerTier;
	string _gtPlayerTier;

	int m_CurrentCustomTriggerIndex = 0;

	/******************************************
		UtilsGT: player tiers
	******************************************/

	// levels 1 to 50, ten a tier: five tiers
	public void UtilsGT_PreInit()
	{
		_gtStartingPlayerLevel = 1;
		_gtMaxPlayerLevel = 50;
		_gtLevelsPerTier = 10;
		_gtPlayerTier = "UtilsGT_PLAYER_TIER";
	}

	public void UtilsGT_Init()
	{
		int nPlayerLevel = VariableGet<int>("PlayerLevel", _gtStartingPlayerLevel);
		// With levels 1 to 50 at 10 a tier, nLastTier is 49 / 10 + 1 = 5. Level 25 gives 24 / 10 +
		// 1 = 3. Level 99 gives 10, clamped to 5. A missing PlayerLevel defaults to 1, giving tier
		// 1. Level 0 or below also ends at tier 1, since integer division truncates toward zero
		// and the clamp does the rest.
		int nLastTier = (_gtMaxPlayerLevel - _gtStartingPlayerLevel) / _gtLevelsPerTier + 1;
		int nTier = Math.Clamp((nPlayerLevel - _gtStartingPlayerLevel) / _gtLevelsPerTier + 1, 1, nLastTier);

		CreateTrigger("UtilsGT_TRIGGER_INIT", true, true);
		TriggerEffect_QuestVarSet(_gtPlayerTier, nTier);
	}

	// tiers count from 1; a tier past the end takes the last value
	internal static float Core_GetArrayValue(int tier, float[] values)
	{
		// For {50, 100, 150}, tier 2 reads index 1, which is 100. Tier 7 reads Min(7, 3) - 1 = 2,
		// which is 150. A tier below 1 or an empty array gives index -1 or less and throws
		// IndexOutOfRangeException.
		return values[Math.Min(tier, values.Length) - 1];
	}

	/******************************************
		UtilsCT: custom triggers
	******************************************/

	private int Core_CreateCustomTrigger(string strWhat, float nDelay)
	{
		// The running index keeps names distinct, e.g. UtilsCT_0_TRIGGER_HEALTH then
		// UtilsCT_1_TRIGGER_RANGED. The trigger stays current, so the caller's effects follow its
		// Timer condition.
		int trigID = CreateTrigger("UtilsCT_" + m_CurrentCustomTriggerIndex + "_TRIGGER_" + strWhat, true, false);
		TriggerCondition_Timer(nDelay);
		m_CurrentCustomTriggerIndex++;
		return trigID;
	}

	public void UtilsCT_ModifyUnitHealth(int nPlayer, string strProto, float nHitpoints, float nDelay)
	{
		// The ID is not kept: the new trigger is current, so the effect below lands on it.
		Core_CreateCustomTrigger("HEALTH", nDelay);
		TriggerEffect_ModifyProtounit(nPlayer, strProto, ModifyProtoUnitFields.Hitpoints, nHitpoints);
	}

	public void UtilsCT_ModifyUnitRangedDPS(int nPlayer, string strProto, float nDelay, float vsInfantry, float vsCavalry, float vsArcher)
	{
		Core_CreateCustomTrigger("RANGED", nDelay);
		TriggerEffect_ModifyProtounit(nPlayer, strProto, ModifyProtoUnitFields.RangedBonusVsAbstractInfantry, vsInfantry);
		TriggerEffect_ModifyProtounit(nPlayer, strProto, ModifyProtoUnitFields.RangedBonusVsAbstractCavalry, vsCavalry);
		TriggerEffect_ModifyProtounit(nPlayer, strProto, ModifyProtoUnitFields.RangedBonusVsAbstractArcher, vsArcher);
	}

	// negative amounts take resources
	public int UtilsCT_GrantResources(int nPlayer, float food, float wood, float gold, float stone, float nDelay)
	{
		// Unlike the other custom triggers, this returns the ID so the caller can change the
		// trigger further.
		int trigID = Core_CreateCustomTrigger("RESOURCES", nDelay);
		TriggerEffect_GrantResources(nPlayer, food, wood, gold, stone);
		return trigID;
	}

	/******************************************
		Common map setup
	******************************************/

	// the map settings as quest variables (1 or 0) for the map's triggers to check
	void CommonMapSetup(bool bIsRepeat, bool bIsElite, bool bIsLegendary)
	{
		// Active and run immediately, so the three variables are set at once.
		CreateTrigger("CommonMapSetup_TRIGGER_INIT", true, true);
		TriggerEffect_QuestVarSet("IsREPEAT", bIsRepeat ? 1 : 0);
		TriggerEffect_QuestVarSet("IsELITE", bIsElite ? 1 : 0);
		TriggerEffect_QuestVarSet("IsLEGENDARY", bIsLegendary ? 1 : 0);
	}
}
