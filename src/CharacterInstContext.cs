using online.common.services.itemtx;

/// <summary>
/// Character instance context: a character definition context that also holds the player's instance of the character.
/// </summary>
public class CharacterInstContext : CharacterDefContext
{
	ItemInstanceDTO instanceDTO;

	/// <summary>
	/// Updates the instance and notifies object.
	/// </summary>
	public ItemInstanceDTO InstanceDTO
	{
		get { return instanceDTO; }
		set
		{
			if (instanceDTO == value)
			{
				return;
			}
			instanceDTO = value;
			NotifyDataChanged();
		}
	}
}
