/*
 * A debug console window that shows the next user id, tutorial progress and the results of cache
 * checks. Its header buttons either damage an on-disk client cache blob or check whether a resync
 * restored it. Each damage button loads a blob through DirectoryPersistor, passes the bytes
 * through InjectCorruption and saves them back under the same key. Each verify button sends a
 * start request and, in the success handler, compares JSON dumps of the server response, the
 * on-disk cache and the client's in-memory data. The handler writes a summary into a state string
 * that Draw reads every frame, so a result appears only after the asynchronous request completes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using online.client.cache;
using UnityEngine;

namespace GARLETOR.DebugConsole
{
    public class DebugWindowUser : DebugConsoleHeaderWindow
    {
        /// <summary>
        /// Result of the last inventory check: cleared when a check starts, set by the request
        /// callbacks, and shown by Draw.
        /// </summary>
        private string _inventoryDataState = string.Empty;
        private string _questInventoryState = string.Empty;
        
        public DebugWindowUser(Rect rect) : base(rect)
        {
            // Every handler takes an int parameter, and none of them reads it.
            var sendUserIdButton = new DebugConsoleActionButton(0, "User Id", SendUserId, DebugPresets.bigButtonRect);
            AddHeaderButton(sendUserIdButton);
            
            var corruptInventoryButton = new DebugConsoleActionButton(1, "BBRG1 Inv Cache", CorruptInventory, DebugPresets.bigButtonRect);
            corruptInventoryButton.drawArea.width *= 1.6f;
            AddHeaderButton(corruptInventoryButton);
            
            var z = new DebugConsoleActionButton(2, "Recommended List", CorruptRecommendedFriendsList, DebugPresets.bigButtonRect);
            z.drawArea.width *= 1.6f;
            AddHeaderButton(z);
            
            var zz = new DebugConsoleActionButton(3, "Current Friends List", CorruptCurrentRecommendedFriendsList, DebugPresets.bigButtonRect);
            zz.drawArea.width *= 1.6f;
            AddHeaderButton(zz);
            
            var w = new DebugConsoleActionButton(4, "BBRG1 Incor Quest Cache", CorruptQuestCache, DebugPresets.bigButtonRect);
            w.drawArea.width *= 1.6f;
            // This button is shifted 200 units right as well as widened.
            w.drawArea.x += 200;
            AddHeaderButton(w);
            
            var i = new DebugConsoleActionButton(5, "Verify Resync Inventory Cache", VerifyResyncedInventoryCache, DebugPresets.bigButtonRect);
            i.drawArea.width *= 1.6f;
            // The two verify buttons are moved 170 units down from the preset position.
            i.drawArea.y += 170f;
            AddHeaderButton(i);
            
            var q = new DebugConsoleActionButton(6, "Verify Resync Quest Data", VerifyResyncedQuestData, DebugPresets.bigButtonRect);
            q.drawArea.width *= 1.6f;
            q.drawArea.y += 170f;
            AddHeaderButton(q);
        }
        public override void Draw()
        {
            base.Draw();
            // Rect is a struct, so changing y on this copy leaves bodyArea itself unchanged for
            // the labels below.
            var ub = bodyArea;
            ub.y += 100;
            GUI.Label(ub, 
                $"UserId: {BlackcombOnlineManager.Instance.Client.AccountsClient.nextUserId}");
            
            if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
            {
                var tmp = bodyArea;
                // Places the tutorial label three normal button heights below the top of the body
                // area.
                GARLETORDebugConsoleDevice.AddOffset(ref tmp, new Vector2(0, DebugPresets.normalButtonRect.height * 3));
                var btm = ServiceLocator.Get<BlackcombTutorialManager>();
                var completed = btm.Progress.completedTutorialIds;
                var ct = string.Join(", ", completed.Select(x=>x.ToString()).ToArray());
                GUI.Label(tmp, 
                    $"Tutorial Completed: {ct}\nActive: {(btm.ActiveTutorial!=null?btm.ActiveTutorial.Data.Id:-1)}" );
            }
            var ddd = bodyArea;
            ddd.y += 300;
            // Both strings stay empty until the matching verify button is pressed and its request
            // has answered.
            GUI.Label(ddd,
                $"CorruptQuestCache: {_questInventoryState}\nCorruptInventoryCache: {_inventoryDataState}");
        }
        
        void SendUserId(int id)
        {
            var msg = $"User Id:{BlackcombOnlineManager.Instance.Client.AccountsClient.nextUserId}";
            // Sends the same user id text that Draw shows.
            BlackDebugConsoleDevice.BroadcastMessageToNetwork(msg);
        }
        
        /// <summary>
        /// With probability 0.25 it keeps only a prefix that is at most 0.1% shorter, then writes
        /// 1000 random bytes at random positions. Positions can repeat, so fewer than 1000 distinct
        /// bytes may change. Without truncation, data is the caller's own array, so the input is
        /// changed in place.
        /// </summary>
        byte[] InjectCorruption(byte[] bytes)
        {
            byte[] data = bytes;
            var rand = new System.Random((int)(DateTime.Now.Ticks & 0xFFFFFFFFL));
            if (rand.NextDouble() < 0.25)
            {
                // Example: 10,000 bytes with NextDouble 0.5 gives 10000 × 0.9995 = 9995 bytes. A
                // 1-byte input always truncates to 0 bytes, which the empty check below then
                // returns.
                var numBytesInCache =  (int)((double) bytes.Length * (1.0 - rand.NextDouble() * 0.001));
                var smallerBytes = new byte[numBytesInCache];
                var dataRef = bytes;
                Array.Copy(dataRef, smallerBytes, numBytesInCache);
                data = smallerBytes;
            }
            if (data.Length == 0)
            {
                return data;
            }
            for (int i = 0; i < 1000; i++)
            {
                // NextDouble is below 1, so the index stays within the array. The cast truncates,
                // so written values range from 0 to 254.
                data[(int)(rand.NextDouble() * (double)data.Length)] = (byte)(rand.NextDouble() * 255.0);
            }
            return data;
        }
        void CorruptQuestCache(int id)
        {
            var seriPath = BlackcombOnlineManager.Instance.Client.QuestCachePath;
            // If the cache directory does not exist, the method returns without doing anything.
            if(!Directory.Exists(seriPath))return;
            var c = new common.x.persistence.DirectoryPersistor(seriPath, TalviNia.ExceptionMonitor.Instance);
            // The key is the UTF-8 bytes of the blob name, the same name VerifyResyncedQuestData
            // reads through ClientCache.
            var key = Encoding.UTF8.GetBytes(".quest-instances.blob");
            var loadedData = c.Load(key);
            // A missing or empty blob is left alone, and Save is never called.
            if (loadedData == null || loadedData.Length == 0)
            {
                return;
            }
            loadedData = InjectCorruption(loadedData);
            // Replaces the stored blob with the corrupted bytes as one segment.
            c.Save(key, new[]{new ArraySegment<byte>(loadedData)});
        }
        void CorruptInventory(int id)
        {
            var seriPath = BlackcombOnlineManager.Instance.Client.InventoryCachePath;
            if(!Directory.Exists(seriPath))return;
            var c = new common.x.persistence.DirectoryPersistor(seriPath, TalviNia.ExceptionMonitor.Instance);
            var key = Encoding.UTF8.GetBytes(".userItemInstances.blob");
            var loadedData = c.Load(key);
            if (loadedData == null || loadedData.Length == 0)
            {
                return;
            }
            loadedData = InjectCorruption(loadedData);
            c.Save(key, new[]{new ArraySegment<byte>(loadedData)});
        }
        void CorruptRecommendedFriendsList(int id)
        {
            // Unlike the quest and inventory methods, the two friend-list methods do not check
            // that the directory exists. They share this directory and differ only in the key.
            var seriPath =  Path.Combine(UnityEngine.Application.persistentDataPath, ClientCache.GetSerializationPathForDirectory(".arx-client/cache/.accounts-client-state.recommended-friends.blob"));
            var c = new common.x.persistence.DirectoryPersistor(seriPath, TalviNia.ExceptionMonitor.Instance);
            var key = Encoding.UTF8.GetBytes(".recommendedUsers.blob");
            var loadedData = c.Load(key);
            if (loadedData == null || loadedData.Length == 0)
            {
                return;
            }
            loadedData = InjectCorruption(loadedData);
            c.Save(key, new[]{new ArraySegment<byte>(loadedData)});
        }
        void CorruptCurrentRecommendedFriendsList(int id)
        {
            var seriPath =  Path.Combine(UnityEngine.Application.persistentDataPath, ClientCache.GetSerializationPathForDirectory(".arx-client/cache/.accounts-client-state.recommended-friends.blob"));
            var c = new common.x.persistence.DirectoryPersistor(seriPath, TalviNia.ExceptionMonitor.Instance);
            var key = Encoding.UTF8.GetBytes(".current-user.blob");
            var loadedData = c.Load(key);
            if (loadedData == null || loadedData.Length == 0)
            {
                return;
            }
            loadedData = InjectCorruption(loadedData);
            c.Save(key, new[]{new ArraySegment<byte>(loadedData)});
        }
        void VerifyResyncedQuestData(int id)
        {
            // Cleared first, so Draw shows nothing while the request is pending.
            _questInventoryState = string.Empty;
            var questClient = BlackcombOnlineManager.Instance.Client.QuestClient;
            // Reads the logged-in user's quest cache from disk; it is used only inside the success
            // callback.
            var cache = new online.client.cache.ClientCache(BlackcombOnlineManager.Instance.LoginUserId, BlackcombOnlineManager.Instance.Client.QuestCachePath, TalviNia.ExceptionMonitor.Instance);
            var questReq = new blackcomb.common.services.quest.StartBlackcombQuestClientRequest()
            {
                cacheHash = new Dictionary<string, string>()
            };
            var rest = new online.client.bootstrap.PostServiceRequest<blackcomb.common.services.quest.StartBlackcombQuestClientRequest, blackcomb.common.services.quest.StartBlackcombQuestClientResponse>(questClient.requestFactory, null);
            rest.WithPostBody(questReq);
            rest.WithSuccessHandler((resp) =>
            {
                blackcomb.common.services.quest.BlackcombQuestDTO[] oldData;
                try
                {
                    // A null result, or any exception while deserializing (for example after
                    // corruption), counts as an empty cache. Sorting by id keeps storage order
                    // from affecting the comparison.
                    oldData = cache.LoadObjectArray<blackcomb.common.services.quest.BlackcombQuestDTO>(".quest-instances.blob")?.OrderBy(x => x.id).ToArray() ??
                        new blackcomb.common.services.quest.BlackcombQuestDTO[0];   
                }
                catch (Exception)
                {
                    oldData = new blackcomb.common.services.quest.BlackcombQuestDTO[0];
                }

                // The client's in-memory quests, sorted the same way as the other two lists.
                var newData1 = questClient.QuestIntances.OrderBy(x => x.id).ToArray();
                var sb = new StringBuilder();
                var newData = resp.questInstances.OrderBy(x => x.id).ToArray();
                // All three lists are compared as JSON strings dumped without type hints, so they
                // must match field for field.
                var newJ = common.x.tinyjson.JSON.Dump(newData, common.x.tinyjson.EncodeOptions.NoTypeHints);
                var oldJ = common.x.tinyjson.JSON.Dump(oldData, common.x.tinyjson.EncodeOptions.NoTypeHints);
                var new1J = common.x.tinyjson.JSON.Dump(newData1, common.x.tinyjson.EncodeOptions.NoTypeHints);
                // R is the server response, C is the disk cache and A is the client's active data.
                if (newJ != oldJ)
                {
                    sb.Append("[R != C]");
                }
                if (newJ != new1J)
                {
                    sb.Append("[R != A] ");
                }
                if (oldJ != new1J)
                {
                    sb.Append("[C != A] ");
                }
                // Example: if only the disk cache differs, the result is "[R != C][C != A] ". If
                // all three match, it is the fallback text.
                if (sb.Length == 0)
                {
                    sb.Append("They are all the same");
                }
                _questInventoryState = sb.ToString();
            });
            rest.WithFailureHandler((reqInfo, reason, desc) =>
            {
                _questInventoryState = "Error can't verify or not connected";
                return true;
            });
            rest.Execute(120);
        }
        void VerifyResyncedInventoryCache(int id)
        {
            _inventoryDataState = string.Empty;
            var itemTxClient = BlackcombOnlineManager.Instance.Client.ItemTxClient;
            var cache = new online.client.cache.ClientCache(BlackcombOnlineManager.Instance.LoginUserId, BlackcombOnlineManager.Instance.Client.InventoryCachePath, TalviNia.ExceptionMonitor.Instance);

            // Uses the stored cache hashes, or an empty ordinal map if there are none, and drops
            // the ".his.blob" entry before the map is sent.
            var txHash = cache.LoadCacheHash() ?? new Dictionary<string, string>(StringComparer.Ordinal);
            txHash.Remove(".his.blob");
            var req = new online.common.services.itemtx.StartItemTxSystemRequest()
            {
                txHash = txHash
            };
            var rest = itemTxClient.ItemTxSystemStart();
            rest.WithPostBody(req);
            rest.WithSuccessHandler((resp) =>
            {
                // Items with these itemDef ids are left out of all three lists before comparison.
                var ignoredItemDefs = new HashSet<long>
                {
                    3000L,
                    3005L,
                    3006L,
                    3001L
                };
                online.common.services.itemtx.ItemInstanceDTO[] data2;
                try
                {
                    // Null or unreadable cache data becomes an empty list, as in the quest check.
                    data2 = (cache.LoadObjectArray<online.common.services.itemtx.ItemInstanceDTO>(".userItemInstances.blob") ?? new online.common.services.itemtx.ItemInstanceDTO[0]).Where(x=> !ignoredItemDefs.Contains(x.itemDef_id)).OrderBy(x => x.id).ToArray();
                }
                catch (Exception)
                {
                    data2 = new online.common.services.itemtx.ItemInstanceDTO[0];
                }
                // expiryTime and lastSaved are overwritten with fixed values in all three lists,
                // so those fields cannot cause a mismatch.
                for (int i = 0; i < data2.Length; ++i)
                {
                    data2[i].expiryTime = null;
                    data2[i].lastSaved = DateTime.MaxValue;
                }

                var data = resp.userItemInstances.Where(x=> !ignoredItemDefs.Contains(x.itemDef_id)).OrderBy(x=>x.id).ToArray();
                for (int i = 0; i < data.Length; ++i)
                {
                    data[i].lastSaved = DateTime.MaxValue;
                    data[i].expiryTime = null;
                }
                // The third list is the client's in-memory item cache, filtered and sorted like
                // the others.
                var data3 = itemTxClient.userItemInstanceCache.Values.Where(x=> !ignoredItemDefs.Contains(x.itemDef_id)).OrderBy(x => x.id).ToArray();
                for (int i = 0; i < data3.Length; ++i)
                {
                    data3[i].lastSaved = DateTime.MaxValue;
                    data3[i].expiryTime = null;
                }
                var sb = new StringBuilder();         
                var newJ = common.x.tinyjson.JSON.Dump(data, common.x.tinyjson.EncodeOptions.NoTypeHints);
                var oldJ = common.x.tinyjson.JSON.Dump(data2, common.x.tinyjson.EncodeOptions.NoTypeHints);
                var new1J = common.x.tinyjson.JSON.Dump(data3, common.x.tinyjson.EncodeOptions.NoTypeHints);            
                if (newJ != oldJ)
                {
                    sb.Append("[New != Cached]");
                }
                if (newJ != new1J)
                {
                    sb.Append("[New != Active] ");
                }
                if (oldJ != new1J)
                {
                    sb.Append("[Cached != Active] ");
                }
                // Same labelling scheme as the quest check; an empty builder means all three dumps
                // are equal.
                if (sb.Length == 0)
                {
                    sb.Append("They are all the same");
                }
                _inventoryDataState = sb.ToString();
            });
            rest.WithFailureHandler((reqInfo, reason, desc) =>
            {
                _inventoryDataState = "Error can't verify or not connected";
                return true;
            });
            rest.Execute(120);
        }
    }
}
