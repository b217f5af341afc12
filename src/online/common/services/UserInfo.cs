using System;
using System.Collections.Generic;
using System.IO;
using DordaLia;

namespace online.common.services
{
	/// <summary>
	/// What a player may see of another user: ids, names, picture and meta.
	/// </summary>
	public class UserInfo : ICustomSerializer<UserInfo>
	{
		public string id { get; set; }
		public string username { get; set; }
		public string displayName { get; set; }
		public string countryCode { get; set; }
		public string imageUrl { get; set; }
		public Dictionary<string, string> meta { get; set; }
		public DateTime? lastLoginOn { get; set; }

		protected static void WriteString(BinaryWriter s, string value)
		{
			if (value == null)
			{
				s.Write((byte)0);
			}
			else
			{
				s.Write((byte)1);
				s.Write(value);
			}
		}

		protected static string ReadString(BinaryReader s)
		{
			return s.ReadByte() == 0 ? null : s.ReadString();
		}

		protected static void WriteDate(BinaryWriter s, DateTime? value)
		{
			s.Write(value.HasValue);
			if (value.HasValue)
			{
				s.Write(value.Value.Ticks);
			}
		}

		protected static DateTime? ReadDate(BinaryReader s)
		{
			return s.ReadBoolean() ? new DateTime(s.ReadInt64()) : (DateTime?)null;
		}

		public virtual void Serialize(BinaryWriter s)
		{
			WriteString(s, id);
			WriteString(s, username);
			WriteString(s, displayName);
			WriteString(s, countryCode);
			WriteString(s, imageUrl);
			CustomSerializerUtils.SerializeStringStringDictionary(s, meta);
			WriteDate(s, lastLoginOn);
		}

		public virtual void Deserialize(BinaryReader s)
		{
			id = ReadString(s);
			username = ReadString(s);
			displayName = ReadString(s);
			countryCode = ReadString(s);
			imageUrl = ReadString(s);
			meta = CustomSerializerUtils.DeserializeStringStringDictionary(s);
			lastLoginOn = ReadDate(s);
		}
	}
}
