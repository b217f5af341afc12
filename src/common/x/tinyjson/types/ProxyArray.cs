using System;
using System.Collections;
using System.Collections.Generic;

namespace common.x.tinyjson.types
{
	public sealed class ProxyArray : Variant, IEnumerable<Variant>
	{
		private readonly List<Variant> list = new List<Variant>();

		IEnumerator<Variant> IEnumerable<Variant>.GetEnumerator()
		{
			return list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}

		public void Add(Variant item)
		{
			list.Add(item);
		}

		public override Variant this[int index]
		{
			get { return list[index]; }
			set { list[index] = value; }
		}

		public int Count
		{
			get { return list.Count; }
		}

		public override string ToString(IFormatProvider provider)
		{
			return JSON.Dump(this);
		}
	}
}
