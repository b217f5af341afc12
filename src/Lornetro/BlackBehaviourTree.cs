/*
 * Copies behaviour trees that carry a BlackSimManager. BlackBehaviourTree binds a sim manager to
 * each tree instance. The static helpers build a new tree bound to a sim manager, fill its
 * blackboard from the source with Blackboard.Clone, and attach a clone of the source root. The
 * second overload accepts any BehaviourTree and binds the copy to a sim manager passed in, rather
 * than the source's own.
 */
using BTree;

namespace Lornetro
{
	public static class BlackBehaviourTreeClone
	{
		public static BlackBehaviourTree Clone(BlackBehaviourTree behaviourTreeFrom )
		{
			// The copy shares the source's sim manager.
			Lornetro.BlackBehaviourTree behaviourTreeTo = new BlackBehaviourTree(behaviourTreeFrom.simManager);
			Blackboard.Clone( behaviourTreeTo.Blackboard, behaviourTreeFrom.Blackboard );
			BehaviourTreeNode behaviourTreeNodeTo = BehaviourTreeClone.Clone(behaviourTreeFrom.Root);
			behaviourTreeTo.Root = behaviourTreeNodeTo;
			return behaviourTreeTo;
		}
		public static BlackBehaviourTree Clone(BehaviourTree behaviourTreeFrom, BlackSimManager simManager)
		{
			Lornetro.BlackBehaviourTree behaviourTreeTo = new BlackBehaviourTree(simManager);
			Blackboard.Clone( behaviourTreeTo.Blackboard, behaviourTreeFrom.Blackboard );
            BehaviourTreeNode behaviourTreeNodeTo = BehaviourTreeClone.Clone(behaviourTreeFrom.Root);
			behaviourTreeTo.Root = behaviourTreeNodeTo;
			return behaviourTreeTo;
		}
	}
	
	public class BlackBehaviourTree : BehaviourTree
	{
		/// <summary>
		/// The sim manager is excluded from both JSON serializers, so it has to be supplied through
		/// a constructor after loading.
		/// </summary>
		[common.x.tinyjson.Exclude]
		[JsonFx.Json.JsonIgnore]
        public BlackSimManager simManager { get; private set; }

		public BlackBehaviourTree ( BlackSimManager simManager ) : base()
		{
			this.simManager = simManager;
		}

        /// <summary>
        /// Wraps a plain tree loaded from data, such as one returned by the tree collection, and
        /// binds it to the given manager.
        /// </summary>
        public BlackBehaviourTree(BlackSimManager simManager, BehaviourTree source)
            : base(source)
		{
			this.simManager = simManager;
		}

		public BlackBehaviourTree( BlackBehaviourTree source )
			: base( source )
		{
			this.simManager = source.simManager;
		}

		/// <summary>
		/// The copy constructor keeps the same simManager reference.
		/// </summary>
		public override BehaviourTree Clone()
		{
			return new BlackBehaviourTree(this);
		}
	}
}
