extern alias online;
using Lornetro;
using TalviNia;
using blackcomb.common.services.inventory;
using Camelot.Schemas;
using online::online.common.services.online.common.definitions.schemas;

namespace Assets.Scripts.UI.Components.Information
{
	internal class InfoGetSpriteForIntervalReward 
	{
	}
}
