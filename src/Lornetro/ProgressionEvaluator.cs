using System.Collections.Generic;

namespace Lornetro
{
	/// <summary>
	/// Evaluates a progression (unlock or reveal) script against the player's quest progress: every
	/// function of the script must hold. Each function evaluated is reported in outputInfo.
	/// </summary>
	public static class ProgressionEvaluator
	{
		public static bool Evaluate(SimDataManager dataManager, SimProgressionScriptDefinition script, IBlackcombQuest ibq, List<ProgressionFunctionInfo> outputInfo, int cachedValue)
		{
			bool result = true;
			if (script == null || script.expressions == null)
			{
				return result;
			}
			foreach (ProgressionFunctionCall call in script.expressions)
			{
				List<int> args = ParseArgs(call.args);
				if (outputInfo != null)
				{
					outputInfo.Add(new ProgressionFunctionInfo { funcType = call.functionType, args = args });
				}
				if (!EvaluateCall((SimUnlockCondition.FunctionTypes)call.functionType, args, ibq, cachedValue))
				{
					result = false;
				}
			}
			return result;
		}

		private static bool EvaluateCall(SimUnlockCondition.FunctionTypes function, List<int> args, IBlackcombQuest ibq, int cachedValue)
		{
			switch (function)
			{
				case SimUnlockCondition.FunctionTypes.Cleared:
					return ibq.IsCleared(args.ToArray());
				case SimUnlockCondition.FunctionTypes.Complete:
					return ibq.IsComplete(args.ToArray());
				case SimUnlockCondition.FunctionTypes.Played:
					for (int i = 0; i < args.Count; i++)
					{
						if (ibq.NumberOfPlays(args[i]) <= 0)
						{
							return false;
						}
					}
					return true;
				case SimUnlockCondition.FunctionTypes.Skulls:
					if (args.Count == 0)
					{
						return true;
					}
					return CountSkulls(args, ibq, cachedValue) >= args[0];
				default:
					return false;
			}
		}

		private static int CountSkulls(List<int> args, IBlackcombQuest ibq, int cachedValue)
		{
			if (cachedValue >= 0)
			{
				return cachedValue;
			}
			int skulls = 0;
			for (int i = 1; i < args.Count; i++)
			{
				bool obj1, obj2, obj3;
				ibq.GetObjectives(args[i], out obj1, out obj2, out obj3);
				skulls += (obj1 ? 1 : 0) + (obj2 ? 1 : 0) + (obj3 ? 1 : 0);
			}
			return skulls;
		}

		private static List<int> ParseArgs(string[] args)
		{
			List<int> values = new List<int>();
			if (args != null)
			{
				for (int i = 0; i < args.Length; i++)
				{
					int value;
					if (int.TryParse(args[i], out value))
					{
						values.Add(value);
					}
				}
			}
			return values;
		}
	}
}
