using System;
using System.IO;
using DordaLia;
using online.common.services;

namespace online.db
{
	/// <summary>
	/// A user as the server's services send it: in logins, invitations and relations; the
	/// public part is its UserInfo.
	/// </summary>
	public class UserDTO : UserInfo, ICustomSerializer<UserDTO>
	{
		public string email { get; set; }
		public DateTime? createdOn { get; set; }

		public override void Serialize(BinaryWriter s)
		{
			base.Serialize(s);
			WriteString(s, email);
			WriteDate(s, createdOn);
		}

		public override void Deserialize(BinaryReader s)
		{
			base.Deserialize(s);
			email = ReadString(s);
			createdOn = ReadDate(s);
		}
	}
}
