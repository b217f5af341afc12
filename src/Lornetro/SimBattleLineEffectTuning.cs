using common.x.tinyjson;
using System;
using System.Collections.Generic;

namespace Lornetro
{
	// Represents a unique effect id - line id pair
	// There should be one entry in the table for each battle line where an effect is assigned
    public class SimBattleLineEffectTuning : SimTunableObject, ISimEffectTuningProvider
	{
		public int battleLineId;
		public int effectId;
		public string effectParams;
		
		IDictionary<string, string> _params = new Dictionary<string, string> ( 2, StringComparer.Ordinal );
		
		public SimBattleLineEffectTuning ()
		{
		}

		string ISimEffectTuningProvider.Get ( string key )
		{
			string o;
			_params.TryGetValue ( key, out o );
			return o;
		}
		
		void ISimEffectTuningProvider.Load ()
		{
			try
			{
				_params = JSON.Load ( effectParams.Replace ( "_x000a_", string.Empty ) ).Make<Dictionary<string, string>> ();
			}
			catch ( Exception e )
			{
				var msg = string.Format ( "Line Effect Parameters data for id {0}, version {1} is invalid. " + 
					"Unable to parse the json {2}, exception calling make is {3}", id, version, effectParams, e );
				
				GARLETORDebug.LogError ( msg );
			}
		}
	}
}
