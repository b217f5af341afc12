/*
 * Decides whether a progression script passes for the player's quest progress. Evaluate turns each
 * call's string arguments into integers with ParseArgs, records the call in outputInfo when a list
 * is given, and has EvaluateCall test it against the quest progress interface. The script passes
 * only when every call passes.
 */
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
			// A missing script or expression list passes, and nothing is added to outputInfo.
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
				// The loop goes on after a call fails, so outputInfo gets every call of the script
				// and not just those up to the first failure.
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
						// Played needs every listed quest to have been played at least once, so an
						// empty argument list passes.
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
					// A non-negative cachedValue is used in place of the skull count, and any
					// negative value fetches the count. Example: cachedValue 12 with args [10]
					// passes, because 12 >= 10. Only args[0] is read.
					return (cachedValue >= 0 ? cachedValue : ibq.SkullCount()) >= args[0];
				default:
					// A function type not handled here fails the script.
					return false;
			}
		}

		private static List<int> ParseArgs(string[] args)
		{
			List<int> values = new List<int>();
			if (args != null)
			{
				for (int i = 0; i < args.Length; i++)
				{
					int value;
					// Arguments that do not parse as integers are dropped, so ["3", "x", "5"]
					// gives [3, 5].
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
