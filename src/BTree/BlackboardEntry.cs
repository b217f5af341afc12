/*
 * A blackboard slot holding a value and its declared type, object when none is given; Clone shares
 * a reference-type value.
 */
using System;

namespace BTree
{
    public class BlackboardEntry
    {
        public BlackboardEntry(Type valueType, object value)
        {
            ValueType = valueType ?? typeof(object);
            Value = value;
        }

        public Type ValueType { get; set; }

        public object Value { get; set; }

        public BlackboardEntry Clone()
        {
            return new BlackboardEntry(ValueType, Value);
        }
    }
}
