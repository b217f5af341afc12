/*
 * Declares an internal class that has no members or behaviour.
 */
extern alias online;
using Lornetro;
using TalviNia;
using blackcomb.common.services.inventory;

namespace Assets.Scripts.UI.Components.Information
{
	internal class InfoGetSpriteForIntervalReward 
	{
	}
}
