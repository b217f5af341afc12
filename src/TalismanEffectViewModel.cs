/*
 * Presents a talisman set effect definition for display: its id, icons, stat bundles, and
 * localized name and description.
 */
using Lornetro;
using System.Collections.Generic;
public class TalismanEffectViewModel
{
	private SimTalismanSetEffectDefinition simDefinition;
	public int ItemDefId {
		get {
			return this.simDefinition.id;
		}
	}
	public string Icon {
		get {
			return this.simDefinition.setEffectIcon;
		}
	}
	public string AbilityIcon {
		get {
			return this.simDefinition.setEffectAbilityIcon;
		}
	}
	/// <summary>
	/// Returns the effect's own bundle list when its tunable object is a SimTalismanStatStatus, and
	/// otherwise a new empty list, so callers can iterate without a null check.
	/// </summary>
	public List<SimTalismanStatBundle> setEffects {
		get {
			SimTunableObject effectTunableObject = this.simDefinition.EffectTunableObject;
			SimTalismanStatStatus simTalismanStatStatus = effectTunableObject as SimTalismanStatStatus;
			List<SimTalismanStatBundle> result;
			if (simTalismanStatStatus != null) {
				result = simTalismanStatStatus.statBundles;
			} else {
				result = new List<SimTalismanStatBundle>(0);
			}
			return result;
		}
	}
	public string Name {
		get {
			string result;
			// A null or empty locName logs an error with the definition id and yields an empty
			// string instead of a localization lookup.
			if (string.IsNullOrEmpty(this.simDefinition.locName)) {
				GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟणलቯ፳ᅹᆸሤᎿ፭ᑦᕰᡠᨡϊἝ‰ⅿⅯℌↅↆ∎≓≝≱⌙⍡⑰┬✶⠲㄰㈰㌲㐺㕼㘿㜼㠼㤽㨾ế", 6020) + this.simDefinition.id);
				result = string.Empty;
			} else {
				result = TalviNia.LocManager.Instance.GetLocString(this.simDefinition.locName);
			}
			return result;
		}
	}
	/// <summary>
	/// No such guard here: locDescription goes straight to the localization manager.
	/// </summary>
	public string Description {
		get {
			return TalviNia.LocManager.Instance.GetLocString(this.simDefinition.locDescription);
		}
	}
	public TalismanEffectViewModel(SimTalismanSetEffectDefinition simDefinition)
	{
		this.simDefinition = simDefinition;
	}
}
