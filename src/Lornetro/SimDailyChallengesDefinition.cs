/*
 * Daily challenge tuning whose challengeType holds JSON decoded into a string-to-string key map,
 * either lazily on the first KeysMap read or eagerly through Initialize. The other live fields
 * hold the goal and reward strings; three fields are marked obsolete.
 */
using common.x.tinyjson;
using common.x.tinyjson.types;
using TalviNia;
using System;
using System.Collections.Generic;

namespace Lornetro
{
	[Serializable]
	public class SimDailyChallengesDefinition : SimTunableObject
	{
		
		[Obsolete("July 21, 2016")]
		public int questId;
		
		[Obsolete("July 21, 2016")]
		public bool isStoryQuest;
		
		[Obsolete("July 21, 2016")]
		public int rewardId;
		
		public string challengeType;
		public string challengeGoal;
		public string reward;
		
		protected Dictionary<string,string> keyTypeMap;
		
		public Dictionary<string,string> KeysMap
		{
			get
			{
				if (keyTypeMap==null)
				{
					ParseKeys();
				}
				return keyTypeMap;
			}
		}
		
		public void Initialize()
		{
			ParseKeys();
		}
		
		private void ParseKeys()
		{
			// A null or empty challengeType gives an empty map, so KeysMap skips decoding and does
			// not return null from this path.
			if (string.IsNullOrEmpty (challengeType)) 
			{
				keyTypeMap = new Dictionary<string, string> ();
				return;
			}
		
			string clean = ConvertEscapeChars.Substitute (challengeType);
			Variant v = JSON.Load (clean);
			v.MakeInto (out keyTypeMap);
		}
		
		public SimDailyChallengesDefinition() : base (SimDataTypes.DailyChallenges) {}
	}
}
