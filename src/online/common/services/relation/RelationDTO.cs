/*
 * A relation between two users, with its type, a meta string and a nullable creation time.
 */
using System;
using online.db;

namespace online.common.services.relation
{
	public class RelationDTO
	{
		public long id { get; set; }
		public long relationType { get; set; }
		public UserDTO src_user { get; set; }
		public UserDTO dest_user { get; set; }
		public string meta { get; set; }
		public DateTime? createdOn { get; set; }
	}
}
