// A stand-in for the game's part in running a map script, not the game itself: it creates RMScript,
// gives it the map's variables from NAME=VALUE arguments, calls Main() and prints what was built.
using System;

public static class Host
{
	public static void Main(string[] args)
	{
		RMScript map = new RMScript();
		foreach(string arg in args)
		{
			string[] nameValue = arg.Split('=', 2);
			RandomMap.Variables[nameValue[0]] = nameValue[1];
		}

		map.Main();

		RandomMap.Log.ForEach(line => Console.WriteLine("LOG " + line));
		RandomMap.Units.ForEach(unit => Console.WriteLine("UNIT " + unit));
		RandomMap.Groupings.ForEach(grouping => Console.WriteLine("GROUPING " + grouping));
		RandomMap.Armies.ForEach(army => Console.WriteLine("ARMY " + army));
		foreach(Trigger trigger in RandomMap.Triggers)
		{
			Console.WriteLine("TRIGGER " + trigger);
			trigger.mConditions.ForEach(condition => Console.WriteLine("\tIF " + condition));
			trigger.mEffects.ForEach(effect => Console.WriteLine("\tDO " + effect));
		}
		Console.WriteLine("STATUS " + RandomMap.StatusText);
	}
}
