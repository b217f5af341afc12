/*
 * Achievement challenge tuning whose challengeType holds JSON that becomes a string-to-string key
 * map. KeysMap parses it on first access, or Initialize parses it eagerly; parsing runs
 * ConvertEscapeChars.Substitute before JSON.Load.
 */
using TalviNia;
using System;
using System.Collections.Generic;
using common.x.tinyjson;
using common.x.tinyjson.types;

namespace Lornetro
{
	[Serializable]
	public class SimAchievementChallengeDefinition : SimTunableObject
	{
		public string challengeType;
		public string challengeGoal;
		public string reward;
		public string group;
		public int order;
		public string progressType;
		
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
			// A null or empty challengeType yields an empty map instead of attempting a parse.
			if (string.IsNullOrEmpty (challengeType)) 
			{
				keyTypeMap = new Dictionary<string, string> ();
				return;
			}
			
			string clean = ConvertEscapeChars.Substitute (challengeType);
			Variant v = JSON.Load (clean);
			v.MakeInto (out keyTypeMap);
		}
		
		public SimAchievementChallengeDefinition() : base (SimDataTypes.AchievementChallenge) {}
	}
}
