/*
 * Registers a fixed set of string variables with the shared LeanplumManager singleton and then
 * starts that manager for a given user, skipping everything when the manager already reports
 * itself initialized. Every variable name and default value, and the parts of the startup log
 * message, come from Text, which maps an integer id to a string through
 * AuthenticatePhotonClientResponse.StopAllConnections. Initialize is the only public entry point:
 * it registers its own variables, calls InitDataVersions to register a second group, and only then
 * chooses the key and mode and calls the manager's Initialize.
 */
using TalviNia;
using UnityEngine;
using TalviNia.Analytics;
using online.common.services.photon;
using BlackcombAnalyticsSettings = LornetroAnalyticsSettings;


/// <summary>
/// Keeps no mutable fields of its own, so all state it affects lives in the LeanplumManager
/// singleton.
/// </summary>
public static class LeanplumVariablesInitializer
{
	public const string VARIABLE_NAME_SPACE = "bc.";

	/// <summary>
	/// The user id is passed through unchanged to the manager, and nothing here checks it for null
	/// or empty, so such a value reaches LeanplumManager.Initialize as is.
	/// </summary>
	public static void Initialize(string userId)
	{
		// When the flag is already true the call does nothing at all: no variables are added and
		// the user id is ignored, so a second call with a different user id does not change the
		// user here.
		if(!Singleton<LeanplumManager>.Instance.initialized)
		{
			// Each registration passes a name id, a default-value id and null as the third
			// argument, and every registration in this class uses string as the generic type.
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(5360), Text(9218), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6316), Text(7952), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8430), Text(8420), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(5800), Text(8462), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8294), Text(8756), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7661), Text(5783), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9417), Text(9483), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8873), Text(7331), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6587), Text(8840), null);
			// These three registrations use string.Empty as their default instead of a looked-up
			// text.
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8815), string.Empty, null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8580), string.Empty, null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9909), string.Empty, null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9950), Text(8646), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7385), Text(7674), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8607), Text(5203), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(5503), Text(5221), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7966), Text(9246), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6469), Text(7868), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7400), Text(5333), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(5524), Text(7925), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(5270), Text(5635), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(5348), Text(8544), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9328), Text(9006), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7913), Text(6298), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7904), Text(7195), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(5166), Text(7339), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6206), Text(8498), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6764), Text(6449), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7221), Text(9956), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7862), Text(8208), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7611), Text(9184), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7736), Text(9764), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(5248), Text(8469), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7698), Text(8210), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8670), Text(6539), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6545), Text(6784), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8959), Text(5760), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6816), Text(7269), null);
			Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7773), Text(9277), null);
			// The second group is registered inside the same guard and before the manager is
			// started, so it is skipped together with the block above when the manager is already
			// initialized.
			InitDataVersions();
			// staging is a local false, so the ternaries below always pick LeanplumProdKey, the
			// log label Text(7442) and LeanplumMode.Production; setting it to true switches all
			// three together to LeanplumDevKey, Text(9595) and LeanplumMode.Development.
			bool staging = false;
			string leanplumKey = staging ? BlackcombAnalyticsSettings.LeanplumDevKey : BlackcombAnalyticsSettings.LeanplumProdKey;
			// The log message joins four parts: a looked-up prefix, the label chosen by staging,
			// another looked-up text and the app id; the chosen key is not written to the log.
			Debug.Log(Text(9991) + (staging ? Text(9595) : Text(7442)) + Text(9067) + BlackcombAnalyticsSettings.LeanplumAppId);
			// Arguments are the app id, the key chosen above, the build version from
			// PlatformInfo.GetVersion, the mode that matches that key, the caller's user id and a
			// literal true.
			Singleton<LeanplumManager>.Instance.Initialize(BlackcombAnalyticsSettings.LeanplumAppId, leanplumKey, PlatformInfo.GetVersion(),
				staging ? LeanplumManager.LeanplumMode.Development : LeanplumManager.LeanplumMode.Production, userId, true);
		}
	}

	/// <summary>
	/// Adds the second group of string variables in the same name-id, default-id, null form; its
	/// only caller is the guarded block in Initialize, so it runs after the first group and before
	/// the manager starts.
	/// </summary>
	private static void InitDataVersions()
	{
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6805), Text(5263), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6768), Text(7367), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6703), Text(7617), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7875), Text(8750), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7830), Text(9223), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6388), Text(8780), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9691), Text(7384), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(5452), Text(8326), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6472), Text(8907), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9979), Text(6694), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9541), Text(5366), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9344), Text(9148), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9796), Text(5102), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8660), Text(6856), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(6225), Text(9399), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9403), Text(7734), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9616), Text(8226), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(7114), Text(9541), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8669), Text(6238), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8375), Text(7915), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(9708), Text(7445), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8418), Text(6307), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8224), Text(7207), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8905), Text(7971), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(8768), Text(6477), null);
		Singleton<LeanplumManager>.Instance.AddVariable<string>(Text(5366), Text(7993), null);
	}

	/// <summary>
	/// Resolves an id by passing an empty string and the id to
	/// AuthenticatePhotonClientResponse.StopAllConnections and returning that result unchanged;
	/// nothing is cached here, so each call repeats the lookup.
	/// </summary>
	private static string Text(int id)
	{
		return AuthenticatePhotonClientResponse.StopAllConnections("", id);
	}
}
