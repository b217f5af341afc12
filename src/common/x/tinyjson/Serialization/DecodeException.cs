using System;

namespace common.x.tinyjson.Serialization
{
	public sealed class DecodeException : Exception
	{
		public DecodeException(string message) : base(message)
		{
		}
	}
}
