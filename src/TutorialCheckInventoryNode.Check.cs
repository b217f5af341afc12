    public partial class TutorialCheckInventoryNode
    {
        /// <summary>
        /// Says whether the inventory check matches by item def id or by slot id. The comparer
        /// defaults to Equal.
        /// </summary>
        public enum TypeCheck
        {
            ItemDefId,
            SlotId
        }

        public enum Comparer
        {
            Equal,
            Less,
            More
        }

        public TypeCheck typeCheck = TypeCheck.ItemDefId;
        public Comparer comparer = Comparer.Equal;
    }
