using DordaLia;

namespace blackcomb.common.services.tutorial
{
	/// <summary>
	/// Tutorials the client completed since its last report; rides along with the requests that
	/// end a tutorial step.
	/// </summary>
	public class BlackcombTutorialDTO : ICustomSerializer<BlackcombTutorialDTO>
	{
		public int[] completedTutorialIds { get; set; }

		public virtual void Serialize(System.IO.BinaryWriter s)
		{
			if (this.completedTutorialIds != null)
			{
				s.Write((byte)1);
				s.Write(this.completedTutorialIds.Length);
				for (int i = 0; i < this.completedTutorialIds.Length; i++)
				{
					s.Write(this.completedTutorialIds[i]);
				}
			}
			else
			{
				s.Write((byte)0);
			}
		}

		public virtual void Deserialize(System.IO.BinaryReader s)
		{
			if (s.ReadByte() == (byte)1)
			{
				int count = s.ReadInt32();
				this.completedTutorialIds = new int[count];
				for (int i = 0; i < count; i++)
				{
					this.completedTutorialIds[i] = s.ReadInt32();
				}
			}
			else
			{
				this.completedTutorialIds = null;
			}
		}
	}
}
