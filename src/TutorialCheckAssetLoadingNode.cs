/*
 * Tutorial node that completes when any enabled check holds: the asset bundle manager is running,
 * or it has failed, or some bundles are missing from the cache. With neither flag set it always
 * fails.
 */
using BehaviourTreeInternal;
using BTree;
using JalleMex;


    public class TutorialCheckAssetLoadingNode : BehaviourTreeNode
    {
        public bool checkIfLoading;
        public bool checkIfError;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            AssetBundleManager abManager = Singleton<AssetBundleManager>.Instance;
            bool conditionMet = false;

            if (checkIfLoading && abManager.IsRunning())
            {
                conditionMet = true;
            }

            // Short-circuit OR runs the cache scan only when the manager has not already reported
            // a failure.
            if (checkIfError && (abManager.DidFail() ||
                AssetBundlePreloader.WhichBundlesAreMissingFromCache().Count > 0))
            {
                conditionMet = true;
            }

            if (conditionMet)
            {
                return STATUS.STATE_COMPLETE;
            }

            return STATUS.STATE_FAILED;
        }
    }
