using System.IO;
using DordaLia;

namespace online.common.services
{
	/// <summary>
	/// A named number reported for a match participant (objectives reached and the like).
	/// </summary>
	public class Stat : ICustomSerializer<Stat>
	{
		public string name { get; set; }
		public long value { get; set; }

		public virtual void Serialize(BinaryWriter s)
		{
			if (name == null)
			{
				s.Write((byte)0);
			}
			else
			{
				s.Write((byte)1);
				s.Write(name);
			}
			s.Write(value);
		}

		public virtual void Deserialize(BinaryReader s)
		{
			name = s.ReadByte() == 0 ? null : s.ReadString();
			value = s.ReadInt64();
		}
	}
}
