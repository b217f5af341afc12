/*
 * Holds another user's visible profile and writes or reads it to a binary stream field by field.
 * Serialize and Deserialize must keep the same order. Each string has a one-byte presence flag
 * before BinaryWriter's length-prefixed text. The meta map has a 32-bit count with -1 for null,
 * and the last login date has a bool flag followed by DateTime ticks. The helpers are protected
 * and static so subclasses can reuse the format.
 */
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

		protected static void WriteMap(BinaryWriter s, Dictionary<string, string> value)
		{
			// -1 marks null, so null and empty stay distinct: an empty map writes 0 and reads back
			// as an empty map.
			s.Write(value == null ? -1 : value.Count);
			if (value != null)
			{
				foreach (KeyValuePair<string, string> pair in value)
				{
					// Keys are written without a flag, which matches ReadMap reading them with
					// ReadString directly.
					s.Write(pair.Key);
					WriteString(s, pair.Value);
				}
			}
		}

		protected static Dictionary<string, string> ReadMap(BinaryReader s)
		{
			int count = s.ReadInt32();
			if (count < 0)
			{
				return null;
			}
			Dictionary<string, string> value = new Dictionary<string, string>(count);
			for (int i = 0; i < count; i++)
			{
				string key = s.ReadString();
				value[key] = ReadString(s);
			}
			return value;
		}

		protected static void WriteDate(BinaryWriter s, DateTime? value)
		{
			s.Write(value.HasValue);
			if (value.HasValue)
			{
				// Only Ticks are stored, so Kind is lost and the date reads back as Unspecified.
				s.Write(value.Value.Ticks);
			}
		}

		protected static DateTime? ReadDate(BinaryReader s)
		{
			return s.ReadBoolean() ? new DateTime(s.ReadInt64()) : (DateTime?)null;
		}

		/// <summary>
		/// Any field added here must be read at the same position in Deserialize.
		/// </summary>
		public virtual void Serialize(BinaryWriter s)
		{
			WriteString(s, id);
			WriteString(s, username);
			WriteString(s, displayName);
			WriteString(s, countryCode);
			WriteString(s, imageUrl);
			WriteMap(s, meta);
			WriteDate(s, lastLoginOn);
		}

		public virtual void Deserialize(BinaryReader s)
		{
			id = ReadString(s);
			username = ReadString(s);
			displayName = ReadString(s);
			countryCode = ReadString(s);
			imageUrl = ReadString(s);
			meta = ReadMap(s);
			lastLoginOn = ReadDate(s);
		}
	}
}
