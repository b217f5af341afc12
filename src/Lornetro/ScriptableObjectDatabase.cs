/*
 * Keeps a table of scriptable object assets keyed by the hash of each lowercased file name.
 * Entries are loaded through the asset airlock and filled in by one shared load callback, which
 * also registers tunable assets with the database given to Initialize. BuildDatabase can preload
 * everything under the scriptable object folder. Lookups mark entries in use and queue loads for
 * unloaded ones. ResetUsage followed by ClearUnused releases entries that were not looked up in
 * between.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using JalleMex;
using static JalleMex.ResourceLoader;
using TalviNia;
using Lornetro;

namespace Lornetro
{
    /// <summary>
    /// One asset's path, its loaded object, and whether it was looked up since the last ResetUsage.
    /// The object is null until the load callback stores it, and again after ClearUnused releases
    /// it.
    /// </summary>
    public class ScriptableObjectInfo
    {
        public string path;
        public ScriptableObject scriptableObject;
        public bool inUse;

        public ScriptableObjectInfo(string path, ScriptableObject so)
        {
            this.path = path;
            this.scriptableObject = so;
            this.inUse = false;
        }
    }

    public class ScriptableObjectDatabase : Singleton<ScriptableObjectDatabase>
    {
        // don't set this to true or scriptable objects will end up in a DontDestroyOnLoad cache which results in
        //panels genreated with i.e. an ability scriptable object which is tunable will be tuned to data i.e. 10
        //even though the data overrides may be for data of 6. Genrally just set up everything through the 
        // bootstrap sequence and call clear unused after a character select screen on lobby
        public static bool registerForPreloading = false;
        /// <summary>
        /// Maps each pending path to its name hash. Entries are removed as loads complete, so the
        /// count is the number of loads still outstanding; the dictionary is static and shared by
        /// preloading and on-demand loads.
        /// </summary>
        private static Dictionary<string, int> preloadAssetQueue = new Dictionary<string, int>();

        private TunableScriptableObjectDatabase _tunableScriptableObjectDb;

        private readonly string scriptableObjectPath = "Assets/ScriptableObjects/";

        public readonly Dictionary<int, ScriptableObjectInfo> soByNameHash = new Dictionary<int, ScriptableObjectInfo>();

        void LoadingErrorCallback() { }

        //CALLED FIRST
        public void Initialize(TunableScriptableObjectDatabase tunableScriptableObjectDb)
        {
            _tunableScriptableObjectDb = tunableScriptableObjectDb;
        }

        //CALLED SECOND
        public IEnumerator BuildDatabase()
        {
            // Preloading happens only when NoPreloadedAssets.doNotPreload is false and
            // registerForPreloading is true; otherwise the coroutine ends at once.
            using (var control = new Benchmark("preload data"))
            {
                //NoPreloadedAssets class is used to help development and test so we don't have to wait for all
                //possible assets to load during tests. Normally this isn't set
                if (!NoPreloadedAssets.doNotPreload)
                {
                    if (ScriptableObjectDatabase.registerForPreloading)
                    {
                        int preloadCnt = 0;
                        float start = Time.realtimeSinceStartup;
                        // The 30 second limit is checked against real time once per enumerated
                        // asset, so it stops new loads from being queued but does not bound the
                        // wait loop below.
                        float timeOut = 30f;
                        foreach (KeyValuePair<string, AssetElement> sokvp in AssetLocator.Instance.GetAssetBundleInFolder(scriptableObjectPath))
                        {
                            if ((Time.realtimeSinceStartup - start) > timeOut)
                            {
                                GARLETORDebug.LogError("Preload loader timed out!");
                                break;
                            }
                            string path = sokvp.Key;
                            ScriptableObject so = null;

                            int hashId;

                            //don't load src or tables as scriptable objects
                            if (!path.Contains("src/") && !path.Contains("tables/"))
                            {
                                // The key uses only the lowercased file name, so Items/Sword.asset
                                // and Other/sword.asset collide, and the second is logged as a
                                // duplicate instead of being added.
                                hashId = Path.GetFileNameWithoutExtension(path).ToLower().GetHashCode();
                                if (!soByNameHash.ContainsKey(hashId))
                                {
                                    soByNameHash.Add(hashId, new ScriptableObjectInfo(path, so));

                                    preloadAssetQueue.Add(path, hashId);
                                    Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(path, OnLoadAction);
                                    preloadCnt++;
                                }
                                else
                                {
                                    GARLETORDebug.LogError("You have the same file in two different directories!: " + path);
                                }
                            }
                        }

                        // Yields frames until the pending count is at most half of what this pass
                        // queued: with 10 queued it waits until 5 or fewer remain. Loads queued
                        // elsewhere in the static queue also count.
                        while (preloadAssetQueue.Count > preloadCnt / 2)
                        {
                            yield return new WaitForEndOfFrame();
                        }

                        GARLETORDebug.Log("Preloaded: " + (preloadCnt / 2), GARLETORSystem.XRLaunch);
                    }
                }
            }
        }

        //CALLED LAST
        public void ResetUsage()
        {
            // Clears every in-use flag; later lookups mark entries again, and ClearUnused then
            // releases the ones still unmarked.
            foreach (KeyValuePair<int, ScriptableObjectInfo> sokvp in soByNameHash)
            {
                sokvp.Value.inUse = false;
            }
        }

        public void ClearUnused()
        {
            foreach (KeyValuePair<int, ScriptableObjectInfo> sokvp in soByNameHash)
            {
                // Only the object reference is dropped; the entry and its path remain, so a later
                // lookup queues a fresh load.
                if (sokvp.Value.inUse == false && sokvp.Value.scriptableObject != null)
                {
                    sokvp.Value.scriptableObject = null;
                }
            }
        }

        public static void ResetStaticVariables()
        {
            // Turns preloading back off and replaces the pending queue before resetting the
            // singleton's own statics.
            registerForPreloading = false;
            preloadAssetQueue = new Dictionary<string, int>();

            Singleton<ScriptableObjectDatabase>.SingletonResetStaticVariables();
        }

        public static void RegisterForPreloading(bool enable)
        {
            registerForPreloading = enable;
        }

        public void PreloadScriptableObjectByName(string name)
        {
            // The result is discarded; the call is made to mark the entry in use and to queue a
            // load if it is not loaded.
            ScriptableObject so = GetScriptableObjectByName(name);
        }

        void ProcessTunableScriptableObject(ScriptableObject so)
        {
            // Non-tunable assets pass through unchanged. Tunable ones load their data from the
            // game data manager and are then registered with the tunable database.
            TunableScriptableObject tunableSO = so as TunableScriptableObject;
            if (tunableSO != null)
            {
                /// hack, get load time tuning in on time until 
                //layered tuning and manual load time are implemented by convert
                tunableSO.LoadData(GameLoader.DataManager);

                _tunableScriptableObjectDb.RegisterScriptableObject(tunableSO);
            }
        }

        void OnLoadAction(string path, UnityEngine.Object obj)
        {
            // Loads for paths that are not in the pending queue are ignored.
            if (preloadAssetQueue.ContainsKey(path))
            {
                ScriptableObject so = obj as ScriptableObject;

                // For event behaviours, the atlas references of the three linkage variants not
                // chosen by the linkage type are cleared, which leaves only the active one.
                EventBehaviourScriptableObject beh = so as EventBehaviourScriptableObject;
                if (beh != null)
                {
                    switch (beh.assetLinkage.type)
                    {
                        case UIAssetLinkage.UIAssetLinkageType.SimpleLinkage:
                            beh.assetLinkage.classBasedUILinkage.DestroyAtlas();
                            beh.assetLinkage.agentTypeBasedUILinkage.DestroyAtlas();
                            beh.assetLinkage.agentDamageTypeBasedUILinkage.DestroyAtlas();
                            break;
                        case UIAssetLinkage.UIAssetLinkageType.ClassBasedLinkage:
                            beh.assetLinkage.simpleUILinkage.DestroyAtlas();
                            beh.assetLinkage.agentTypeBasedUILinkage.DestroyAtlas();
                            beh.assetLinkage.agentDamageTypeBasedUILinkage.DestroyAtlas();
                            break;
                        case UIAssetLinkage.UIAssetLinkageType.AgentTypeBasedLinkage:
                            beh.assetLinkage.simpleUILinkage.DestroyAtlas();
                            beh.assetLinkage.classBasedUILinkage.DestroyAtlas();
                            beh.assetLinkage.agentDamageTypeBasedUILinkage.DestroyAtlas();
                            break;
                        case UIAssetLinkage.UIAssetLinkageType.AgentDamageLinkage:
                            beh.assetLinkage.simpleUILinkage.DestroyAtlas();
                            beh.assetLinkage.classBasedUILinkage.DestroyAtlas();
                            beh.assetLinkage.agentTypeBasedUILinkage.DestroyAtlas();
                            break;
                    }
                }
                // The queued hash locates the entry to fill. The path is removed last, so the
                // pending count drops only after the object is stored and processed.
                soByNameHash[preloadAssetQueue[path]].scriptableObject = so;
                ProcessTunableScriptableObject(so);
                preloadAssetQueue.Remove(path);
            }
        }

        private void RegisterScriptableObjectForPreloading(int hashId, System.Type type)
        {
            string path = soByNameHash[hashId].path;
            // A path that is already pending is not queued twice. Character assets go through the
            // airlock's character cache; other types pass a null cache.
            if (!preloadAssetQueue.ContainsKey(path))
            {
                preloadAssetQueue.Add(path, hashId);
                LoadingCache lc = null;
                if (type == typeof(CharacterScriptableObject))
                {
                    lc = Singleton<BlackLoadingAirLocks>.Instance.GetCharacterCache();
                }
                Singleton<BlackLoadingAirLocks>.Instance.GetAssetIntoMainActiveAirlock(path, OnLoadAction, lc);
            }
        }

        public static int PreloadCount()
        {
            return preloadAssetQueue.Count;
        }

        //string typeHint may be null but will significantly speed up processing if used since it
        //helps the Activator.CreateInstance used below
        public ScriptableObject GetScriptableObjectByNameHash(int hashId, string typeHint = null)
        {
            if (soByNameHash.ContainsKey(hashId))
            {
                // For an unloaded entry, a type is picked from the path. Paths with src/ resolve
                // the hint or file name as a class name, and CharacterParts paths map to
                // CharacterPart. Abilities paths, or Characters paths that also contain
                // ScriptableObject, map to CharacterScriptableObject. With no type, an error is
                // logged and nothing is queued.
                if (soByNameHash[hashId].scriptableObject == null)
                {
                    // type is good to know with scriptable objects so initialize based on type hint
                    // that way we'll only have to check for one type

                    System.Type type = null;
                    string fileName = soByNameHash[hashId].path;
                    string className = typeHint;
                    if (className == null)
                    {
                        className = Path.GetFileNameWithoutExtension(soByNameHash[hashId].path);
                    }
                    if (fileName.Contains("src/"))
                    {
                        type = System.Type.GetType(className);
                    }
                    else if (fileName.Contains("CharacterParts"))
                    {
                        type = typeof(CharacterPart);
                    }
                    else if (fileName.Contains("Abilities") || (fileName.Contains("Characters") && fileName.Contains("ScriptableObject")))
                    {
                        type = typeof(CharacterScriptableObject);
                    }

                    if (type != null)
                    {
                        RegisterScriptableObjectForPreloading(hashId, type);
                    }
                    else
                    {
                        GARLETORDebug.LogError("Type " + className + " not found for creating an AssetDB. Hints used when class name != file name (" + (!String.IsNullOrEmpty(typeHint) ? typeHint : "NONE PROVIDED"));
                    }
                }
                // The entry is marked in use even while its object is null. The stored value is
                // returned as it is, so a lookup that just queued a load returns null unless the
                // callback has already run.
                soByNameHash[hashId].inUse = true;
                return soByNameHash[hashId].scriptableObject;
            }
            else
            {
                return null;
            }
        }

        public ScriptableObject GetScriptableObjectByName(string name)
        {
            // Lowercasing matches the key built in BuildDatabase, which makes lookups
            // case-insensitive; a null name throws here.
            string lowerCaseName = name.ToLower();
            ScriptableObject so = GetScriptableObjectByNameHash(lowerCaseName.GetHashCode());
            return so;
        }
    }
}
