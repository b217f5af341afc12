using UnityEngine;
using System.Collections.Generic;
using System.Linq;		// using ToArray
using TalviNia;

namespace Lornetro
{
	public class TunableScriptableObjectDatabase : Singleton<TunableScriptableObjectDatabase>
	{
		public static bool isVerbose = false;
		public readonly string scriptableObjectPath = "ScriptableObjects/";

		public Dictionary<int, TunableScriptableObject> tsoByNameHash = new Dictionary<int, TunableScriptableObject>();
		public Dictionary<int, int> tsoBySID = new Dictionary<int, int>();
		public Dictionary<int, string> tsoTypeHint = new Dictionary<int, string>();	// added to fix effects that also exist as actions

        #region Properties
        public bool IsFinishedLoading { get; private set; }
        #endregion // Properties

        #region Constructor

        public static void ResetStaticVariables()
        {
            isVerbose = false;
            Singleton<TunableScriptableObjectDatabase>.SingletonResetStaticVariables();
        }

		#endregion // Constructor

        #region Singleton Accessor
        public static TunableScriptableObjectDatabase Instance { get { return Singleton<TunableScriptableObjectDatabase>.Instance; } }
        #endregion // Singleton Accessor

        #region Public Methods

		private void ProcessTunableObjects(ScriptableObjectDatabase sod, Dictionary<int, SimTunableObject> sto)
		{
			foreach (KeyValuePair<int, SimTunableObject> i in sto)
			{
				int id = i.Key;
				string soName = i.Value.tunableScriptableObject;

				if (!string.IsNullOrEmpty(soName))
				{
					int hashedSoName = soName.ToLower().GetHashCode();

					// check to see if scriptableObject exists in database
					if (sod.soByNameHash.ContainsKey(hashedSoName))
					{
						// check to see if TSO name has been filled and added to lookup table
						if (tsoByNameHash.ContainsKey(hashedSoName) == false)
						{
							tsoByNameHash.Add(hashedSoName, null); // we have *found* the soName, so we can fill it later
							tsoBySID.Add(id, hashedSoName);
							tsoTypeHint.Add(id, i.Value.scriptableObjectType);
						}
						else
						{
							GARLETORDebug.LogError("[TunableScriptableObjectDatabase]:ProcessTunableObjects() TunableScriptableObject tso's already contains it after ContainsKey check succeeded, dev warning, name: " + soName);
						}
					}
					else
					{
						GARLETORDebug.LogError("[TunableScriptableObjectDatabase]:ProcessTunableObjects() Missing tsoName: " + soName + " in dictionary ToolC# tab? (also potentially check: Assets\\Resources\\ScriptableObjects || Count: " + sod.soByNameHash.Count);
					}
				}
				else
				{
					GARLETORDebug.LogError("[TunableScriptableObjectDatabase]:ProcessTunableObjects() Missing TunableScriptableObject Obj: " + sto.GetType().FullName);
				}
			}

		}
		
		// Register what we know of so far with name hash + sid, done in parallel with simdata loading
		public void RegisterScriptableObjectManifest(ScriptableObjectDatabase sod, SimDataManager simDataManager)
		{
			if (tsoByNameHash.Count == 0)
			{
				// process actions
				Dictionary<int, SimTunableObject> sta = simDataManager.GetAllTunableObjectsOfType(SimDataTypes.Actions);
				ProcessTunableObjects(sod, sta);

				// process effects
				Dictionary<int, SimTunableObject> ste = simDataManager.GetAllTunableObjectsOfType(SimDataTypes.Effects);
				ProcessTunableObjects(sod, ste);
			}
		}

		public void ClearScriptableObjects()
		{
			if (tsoByNameHash != null)
			{
				foreach (int key in tsoByNameHash.Keys.ToArray())
				{
					tsoByNameHash[key] = null;
				}
			}
		}

        #region Private Methods

		private void PreloadEffects(ScriptableObjectDatabase sod, SimTunableObject sto)
		{
			if (!string.IsNullOrEmpty(sto.effectScriptableObjectIds))	// can be null or empty, not all tunables have an effect's list
			{
				string[] soToLoad = sto.effectScriptableObjectIds.Split(',');
				for (int i = 0; i < soToLoad.Length; i++)
				{
					// Parse id's into SID's, check to see if ScriptableObject has already been loaded 
					int sid = -1;
					if (int.TryParse(soToLoad[i], out sid))
					{
						ScriptableObject so = null;
						if (tsoBySID.ContainsKey(sid))
						{
							int soHashedName = tsoBySID[sid];
							// preload data not in database
							so = sod.GetScriptableObjectByNameHash(soHashedName, tsoTypeHint[sid]);

							if (so != null)
							{
								TunableScriptableObject t = so as TunableScriptableObject;

								tsoByNameHash[soHashedName] = t;
                                
								// recursively load if this effect contains references to other effects
								if (t != null)
								{
									PreloadEffects(sod, t.GetTunableObject());
								}
							}
						}
					}
				}
			}
		}

        #endregion // Private Methods


		public void PreloadScriptableObjectBySID(int sid)
		{
			if (sid > 0 )	// some items are 0, however, 0 is a valid ability prev/next, maybe manage those better in the database instead?
			{
				ScriptableObjectDatabase sod = ScriptableObjectDatabase.Instance;

				ScriptableObject so = null;
				if (tsoBySID.ContainsKey(sid))
				{
					int hashName = tsoBySID[sid];

					so = sod.GetScriptableObjectByNameHash(hashName, tsoTypeHint[sid]);
					
					if (so != null)
					{
						tsoByNameHash[hashName] = so as TunableScriptableObject;

						// fetch or update effect list
						if (tsoByNameHash[hashName] != null)
						{
							PreloadEffects(sod, tsoByNameHash[hashName].GetTunableObject());
						}
					}
				}
			}
		}

		public void RegisterScriptableObject(TunableScriptableObject tso)
		{
			int hashId;
			if (!tsoBySID.TryGetValue(tso.GetTunableObject().id, out hashId))
			{
				return;
			}

			tsoByNameHash[hashId] = tso;

			// update preloading the list of id's dependent on this effect
			PreloadEffects(ScriptableObjectDatabase.Instance, tso.GetTunableObject());
		}

        public TunableScriptableObject GetTunableObjectByNameHash(int hashId)
		{
			if (tsoByNameHash.ContainsKey(hashId))
			{
				return tsoByNameHash[hashId];
			}

            return null;
		}

		public TunableScriptableObject GetTunableObjectByName(string name)
		{
			TunableScriptableObject tso = GetTunableObjectByNameHash(name.ToLower().GetHashCode());

			return tso;	// returns null or a valid tso
		}

		public TunableScriptableObject GetTunableObjectBySID(int id)
		{
			if (tsoBySID.ContainsKey(id))
			{
				int hashId = tsoBySID[id];
				if (tsoByNameHash.ContainsKey(hashId))
				{
					return tsoByNameHash[hashId];
				}
			}

			return null;
		}
		// region Loading scriptable game object data

        // check for IsFinishedLoading before calling any getters
        public void InitLoad()
        {
            IsFinishedLoading = false;
        }

		/// <param name="sdm">if not using singleton : e.g. complex load schemes with background th load queue, should be: SimDataManager.Instance</param>
		public System.Collections.IEnumerator LoadAllCoroutine(SimDataManager sdm)
		{
			// this is where you can also control batching lag so framerate remains stable
			float lastTimeLoaded = 0.0f;
			float waitTime = 0.05f;
			if (tsoByNameHash != null)
			{
				foreach (KeyValuePair<int, TunableScriptableObject> i in tsoByNameHash)
				{
					if (i.Value != null)
					{
						i.Value.LoadData(sdm);

						if ((Time.realtimeSinceStartup - lastTimeLoaded) > waitTime)
						{
							yield return null;
							lastTimeLoaded = Time.realtimeSinceStartup;
						}
					}
				}
			}

			// this is the callback which is waited for by the controller
			IsFinishedLoading = true;
		}

		public void LoadAll( SimDataManager sdm)
		{
			foreach (KeyValuePair<int, TunableScriptableObject> i in tsoByNameHash)
			{
				if (i.Value != null)
				{
					i.Value.LoadData(sdm);
				}
			}
			// this is the callback which is waited for by the controller
			IsFinishedLoading = true;
		}

        #endregion
	}
}
