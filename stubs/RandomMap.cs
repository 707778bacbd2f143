// A plain stand-in for the game's random-map engine (its RandomMap API), not the game itself.
// It only records what a map script builds (placed units, armies, triggers with their conditions
// and effects, log lines and status) and simulates no game. Its API and state are static, as the
// script calls it through the type name; a new RandomMap (a new map) starts from empty state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public enum ModifyProtoUnitFields
{
	Hitpoints,
	HandBonusVsAbstractInfantry,
	HandBonusVsAbstractCavalry,
	HandBonusVsAbstractArcher,
	RangedBonusVsAbstractInfantry,
	RangedBonusVsAbstractCavalry,
	RangedBonusVsAbstractArcher
}

public class Class
{
	public string mName;

	public Class(string strName)
	{
		mName = strName;
	}
}

public class Area
{
	public string mName;
	public float mCenterX;
	public float mCenterZ;

	public Area(string strName, float meterX, float meterZ)
	{
		mName = strName;
		mCenterX = meterX;
		mCenterZ = meterZ;
	}
}

// The stand-in keeps constraints only by name: it places at the point given and applies none.
public class Constraint
{
	public string mName;

	public Constraint(string strName)
	{
		mName = strName;
	}
}

public class EdgeDistanceConstraint : Constraint
{
	public EdgeDistanceConstraint(string strName, Area area, float distance) : base(strName)
	{
	}
}

public class ClassDistanceConstraint : Constraint
{
	public ClassDistanceConstraint(string strName, Class cClass, float distance) : base(strName)
	{
	}
}

public class Unit
{
	public int mID;
	public int mObjectDefID;
	public string mProto;
	public int mPlayer;
	public float mX;
	public float mZ;

	public override string ToString()
	{
		return mID + ": " + mProto + " P" + mPlayer + " at " + RandomMap.GetTriggerLocationString(mX, mZ);
	}
}

public class Army
{
	public int mID;
	public int mPlayer;
	public string mName;
	public List<int> mUnits = new List<int>();

	public override string ToString()
	{
		return mID + ": " + mName + " P" + mPlayer + " units [" + string.Join(", ", mUnits) + "]";
	}
}

public class Trigger
{
	public int mID;
	public string mName;
	public bool mActive;
	public bool mRunImmediately;
	public bool mLoop;
	public int mPriority;
	public List<string> mConditions = new List<string>();
	public List<string> mEffects = new List<string>();

	public override string ToString()
	{
		return mID + ": " + mName + " active:" + mActive + " runImmediately:" + mRunImmediately + " loop:" + mLoop + " priority:" + mPriority;
	}
}

public class ObjectDef
{
	public int mID;
	public string mName;
	List<KeyValuePair<string, int>> m_Items = new List<KeyValuePair<string, int>>();

	public ObjectDef(string strName)
	{
		mName = strName;
		mID = RandomMap.s_NextObjectDefID++;
	}

	public void AddItem(string strProto, int nCount, float clusterDistance)
	{
		m_Items.Add(new KeyValuePair<string, int>(strProto, nCount));
	}

	public void AddToClass(Class cClass)
	{
	}

	public void AddConstraint(Constraint constraint)
	{
	}

	public void SetMinDistance(float distance)
	{
	}

	public void SetMaxDistance(float distance)
	{
	}

	public void PlaceInArea(int nPlayer, Area area, int nCount)
	{
		Place(nPlayer, area.mCenterX, area.mCenterZ, nCount);
	}

	public void PlaceAtLoc(int nPlayer, float xFraction, float zFraction, int nCount)
	{
		Place(nPlayer, RandomMap.XFractionToMeters(xFraction), RandomMap.ZFractionToMeters(zFraction), nCount);
	}

	void Place(int nPlayer, float meterX, float meterZ, int nCount)
	{
		for(int i = 0; i < nCount; i++)
		{
			foreach(KeyValuePair<string, int> item in m_Items)
			{
				for(int n = 0; n < item.Value; n++)
				{
					RandomMap.PlaceUnit(mID, item.Key, nPlayer, meterX, meterZ);
				}
			}
		}
	}

	public int GetUnitPlacedOfPlayer(int nPlayer)
	{
		Unit unit = RandomMap.Units.Find(u => u.mObjectDefID == mID && u.mPlayer == nPlayer);
		return unit == null ? -1 : unit.mID;
	}
}

public class ExternalObjectSet
{
	public Dictionary<string, ObjectDef> ObjectList = new Dictionary<string, ObjectDef>();
}

public abstract class RandomMap
{
	// host side: the map's variables (set by the host after it creates the map) and what the script built
	public static Dictionary<string, string> Variables;
	public static string StatusText;
	public static List<string> Log;
	public static List<Unit> Units;
	public static List<Army> Armies;
	public static List<Trigger> Triggers;
	public static List<string> Groupings;

	public static int cNumberPlayers;
	public static string region;

	internal static int s_NextObjectDefID;
	static float s_MapSize;
	static Dictionary<int, KeyValuePair<bool, int>> s_Players;
	static Dictionary<string, Area> s_Areas;
	static List<string[]> s_ScenarioObjects;
	static Trigger s_CurrentTrigger;

	protected RandomMap()
	{
		Variables = new Dictionary<string, string>();
		StatusText = "";
		Log = new List<string>();
		Units = new List<Unit>();
		Armies = new List<Army>();
		Triggers = new List<Trigger>();
		Groupings = new List<string>();
		cNumberPlayers = 1;
		region = "";
		s_NextObjectDefID = 0;
		s_MapSize = 0;
		s_Players = new Dictionary<int, KeyValuePair<bool, int>>();
		s_Areas = new Dictionary<string, Area>();
		s_ScenarioObjects = new List<string[]>();
		s_CurrentTrigger = null;
	}

	public abstract void Main();

	/******************************************
		Host, scenario and placement
	******************************************/

	public static T VariableGet<T>(string strName, T defaultValue)
	{
		string strValue;
		if(Variables.TryGetValue(strName, out strValue))
		{
			return (T)Convert.ChangeType(strValue, typeof(T), CultureInfo.InvariantCulture);
		}
		return defaultValue;
	}

	public static void SetStatusText(string strText, float progress)
	{
		StatusText = strText;
	}

	public static void Info(string strText)
	{
		Log.Add(strText);
	}

	public static string GetTerrain(string strName)
	{
		return strName;
	}

	public static void SetSkipBeautify(bool bSkip)
	{
	}

	// one item a line: size <meters> | region <name> | player <id> <human|ai> <team> | area <name> <x> <z> | object <key> <proto> <player> <x> <z>
	public static void InitializeFromScenario(string strPath)
	{
		foreach(string line in File.ReadAllLines(strPath))
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if(w.Length == 0)
			{
				continue;
			}
			switch(w[0])
			{
				case "size":
					s_MapSize = ToFloat(w[1]);
					break;
				case "region":
					region = w[1];
					break;
				case "player":
					int nPlayer = int.Parse(w[1]);
					s_Players[nPlayer] = new KeyValuePair<bool, int>(w[2] == "human", int.Parse(w[3]));
					cNumberPlayers = Math.Max(cNumberPlayers, nPlayer + 1);
					break;
				case "area":
					s_Areas[w[1]] = new Area(w[1], ToFloat(w[2]), ToFloat(w[3]));
					break;
				case "object":
					s_ScenarioObjects.Add(w);
					break;
			}
		}
	}

	static float ToFloat(string strValue)
	{
		return float.Parse(strValue, CultureInfo.InvariantCulture);
	}

	public static Area FindArea(string strName)
	{
		return s_Areas.GetValueOrDefault(strName);
	}

	public static bool IsPlayerHuman(int nPlayer)
	{
		return s_Players.TryGetValue(nPlayer, out KeyValuePair<bool, int> info) && info.Key;
	}

	public static int GetPlayerTeam(int nPlayer)
	{
		return s_Players.TryGetValue(nPlayer, out KeyValuePair<bool, int> info) ? info.Value : -1;
	}

	public static ExternalObjectSet PlaceExternalObjects(Class cObjectClass, int nFlags)
	{
		ExternalObjectSet objSet = new ExternalObjectSet();
		foreach(string[] w in s_ScenarioObjects)
		{
			ObjectDef objDef;
			if(!objSet.ObjectList.TryGetValue(w[1], out objDef))
			{
				objDef = new ObjectDef(w[1]);
				objDef.AddToClass(cObjectClass);
				objSet.ObjectList[w[1]] = objDef;
			}
			PlaceUnit(objDef.mID, w[2], int.Parse(w[3]), ToFloat(w[4]), ToFloat(w[5]));
		}
		return objSet;
	}

	internal static void PlaceUnit(int nObjectDefID, string strProto, int nPlayer, float meterX, float meterZ)
	{
		Units.Add(new Unit { mID = Units.Count, mObjectDefID = nObjectDefID, mProto = strProto, mPlayer = nPlayer, mX = meterX, mZ = meterZ });
	}

	public static void PlaceGrouping(int nPlayer, string strGrouping, float meterX, float meterZ, string strName, float rotation)
	{
		Groupings.Add(strName + ": " + strGrouping + " P" + nPlayer + " at " + GetTriggerLocationString(meterX, meterZ) + " rotation:" + rotation);
	}

	public static void GetUnitPosition(int nUnit, out float meterX, out float meterZ)
	{
		meterX = Units[nUnit].mX;
		meterZ = Units[nUnit].mZ;
	}

	// both ends included
	public static int RandInt(int min, int max)
	{
		return Random.Shared.Next(min, max + 1);
	}

	public static float XFractionToMeters(float fraction)
	{
		return fraction * s_MapSize;
	}

	public static float ZFractionToMeters(float fraction)
	{
		return fraction * s_MapSize;
	}

	public static string GetTriggerLocationString(float meterX, float meterZ)
	{
		return meterX.ToString(CultureInfo.InvariantCulture) + "," + meterZ.ToString(CultureInfo.InvariantCulture);
	}

	public static int CreateArmy(int nPlayer, string strName)
	{
		Armies.Add(new Army { mID = Armies.Count, mPlayer = nPlayer, mName = strName });
		return Armies.Count - 1;
	}

	// the units that the object def placed for the player join the army
	public static void AddUnitsToArmy(int nPlayer, int nArmy, int nObjectDefID)
	{
		foreach(Unit unit in Units)
		{
			if(unit.mObjectDefID == nObjectDefID && unit.mPlayer == nPlayer)
			{
				Armies[nArmy].mUnits.Add(unit.mID);
			}
		}
	}

	/******************************************
		Triggers: the current one gets each condition and effect
	******************************************/

	// the last two flags are not used by this stand-in
	public static int CreateTrigger(string strName, bool bActive = true, bool bRunImmediately = false, bool bLoop = false, int nPriority = 0, bool bFlag6 = false, bool bFlag7 = false)
	{
		s_CurrentTrigger = new Trigger { mID = Triggers.Count, mName = strName, mActive = bActive, mRunImmediately = bRunImmediately, mLoop = bLoop, mPriority = nPriority };
		Triggers.Add(s_CurrentTrigger);
		return s_CurrentTrigger.mID;
	}

	public static void SwitchToTrigger(int nTrigger)
	{
		s_CurrentTrigger = Triggers[nTrigger];
	}

	public static void SetTriggerActive(bool bActive)
	{
		s_CurrentTrigger.mActive = bActive;
	}

	public static void SetTriggerLoop(bool bLoop)
	{
		s_CurrentTrigger.mLoop = bLoop;
	}

	public static void SetTriggerPriority(int nPriority)
	{
		s_CurrentTrigger.mPriority = nPriority;
	}

	static string Line(string strWhat, params object[] args)
	{
		return strWhat + "(" + string.Join(", ", Array.ConvertAll(args, arg => Convert.ToString(arg, CultureInfo.InvariantCulture))) + ")";
	}

	public static void TriggerCondition_Timer(float seconds)
	{
		s_CurrentTrigger.mConditions.Add(Line("Timer", seconds));
	}

	public static void TriggerCondition_ArmyDistanceToPoint(int nPlayer, int nArmy, string strLoc, string strOp, float distance)
	{
		s_CurrentTrigger.mConditions.Add(Line("ArmyDistanceToPoint", nPlayer, nArmy, strLoc, strOp, distance));
	}

	public static void TriggerCondition_ArmyUnitCount(int nPlayer, int nArmy, string strOp, int nCount)
	{
		s_CurrentTrigger.mConditions.Add(Line("ArmyUnitCount", nPlayer, nArmy, strOp, nCount));
	}

	public static void TriggerCondition_PlayerUnitCount(int nPlayer, string strProto, string strOp, int nCount)
	{
		s_CurrentTrigger.mConditions.Add(Line("PlayerUnitCount", nPlayer, strProto, strOp, nCount));
	}

	public static void TriggerCondition_QuestVarCheck(string strName, string strOp, int nValue)
	{
		s_CurrentTrigger.mConditions.Add(Line("QuestVarCheck", strName, strOp, nValue));
	}

	public static void TriggerCondition_PlayerPopulation(int nPlayer, string strOp, int nValue)
	{
		s_CurrentTrigger.mConditions.Add(Line("PlayerPopulation", nPlayer, strOp, nValue));
	}

	// nFireTrigger: the trigger fired once the army arrives, -1 for none
	public static void TriggerEffect_ArmyMove(int nPlayer, int nArmy, string strLoc, string strBool, int nFireTrigger = -1)
	{
		s_CurrentTrigger.mEffects.Add(Line("ArmyMove", nPlayer, nArmy, strLoc, strBool, nFireTrigger));
	}

	public static void TriggerEffect_ArmyDeploy(int nPlayer, int nArmy, string strProto, string strLoc, int nCount, string strBool)
	{
		s_CurrentTrigger.mEffects.Add(Line("ArmyDeploy", nPlayer, nArmy, strProto, strLoc, nCount, strBool));
	}

	public static void TriggerEffect_FireEvent(int nTrigger)
	{
		s_CurrentTrigger.mEffects.Add(Line("FireEvent", nTrigger));
	}

	public static void TriggerEffect_QuestVarSet(string strName, int nValue)
	{
		s_CurrentTrigger.mEffects.Add(Line("QuestVarSet", strName, nValue));
	}

	public static void TriggerEffect_ModifyProtounit(int nPlayer, string strProto, ModifyProtoUnitFields field, float value)
	{
		s_CurrentTrigger.mEffects.Add(Line("ModifyProtounit", nPlayer, strProto, field, value));
	}

	public static void TriggerEffect_GrantResources(int nPlayer, float food, float wood, float gold, float stone)
	{
		s_CurrentTrigger.mEffects.Add(Line("GrantResources", nPlayer, food, wood, gold, stone));
	}
}
