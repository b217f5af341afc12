/*
 * Remembers which front-end and battle dialog ids have already been shown, keeping each set as a
 * JSON dictionary string in PlayerPrefs. LocalInstance lazily creates the singleton and loads both
 * dictionaries on first access, and every static query and mark method goes through it. Marking an
 * id writes both dictionaries back at once, and OnApplicationQuit saves them again.
 */
using System.Collections.Generic;
using UnityEngine;
using common.x.tinyjson;

public class DialogService : Singleton<DialogService>
{
    public const string FRONT_END_DIALOG_KEY = "FRONT_END_DIALOG";
    public const string BATTLE_END_DIALOG_KEY = "BATTLE_DIALOG";

    /// <summary>
    /// Cached instance; ResetStaticVariables clears it so the next LocalInstance access creates a
    /// fresh one and reloads from PlayerPrefs.
    /// </summary>
    private static DialogService m_LocalInstance;
    /// <summary>
    /// Only key presence matters; the stored value is always true.
    /// </summary>
    private Dictionary<int, bool> displayedFrontEndDialogsIndex;
    private Dictionary<int, bool> displayedBattleDialogsIndex;

	public static void ResetStaticVariables(){
		m_LocalInstance = null;
		Singleton<DialogService>.SingletonResetStaticVariables ();
	}

    public static DialogService LocalInstance
    {
        get
        {
            // The first access from any static method both creates the instance and runs
            // Initialize, so the dictionaries are loaded before use.
            if (DialogService.m_LocalInstance == null)
            {
                DialogService.m_LocalInstance = Singleton<DialogService>.Create();
                DialogService.m_LocalInstance.Initialize();
            }
            return DialogService.m_LocalInstance;
        }
    }

    public void Initialize()
    {
        string frontendDataDictionary = PlayerPrefs.GetString("FRONTEND_DIALOG", string.Empty);
        string battleDataDictionary = PlayerPrefs.GetString("BATTLE_DIALOG", string.Empty);
        // A missing pref, an empty string or the literal "{}" each start an empty dictionary
        // instead of being parsed.
        if (string.IsNullOrEmpty(frontendDataDictionary) || string.CompareOrdinal(frontendDataDictionary, "{}") == 0)
            this.displayedFrontEndDialogsIndex = new Dictionary<int, bool>();
        else
            JSON.Load(frontendDataDictionary).Make<Dictionary<int, bool>>(out this.displayedFrontEndDialogsIndex);
        if (string.IsNullOrEmpty(battleDataDictionary) || string.CompareOrdinal(battleDataDictionary, "{}") == 0)
            this.displayedBattleDialogsIndex = new Dictionary<int, bool>();
        else
            JSON.Load(battleDataDictionary).Make<Dictionary<int, bool>>(out this.displayedBattleDialogsIndex);
    }

    private void OnApplicationQuit()
    {
        this.SaveValues();
    }

    public void SaveValues()
    {
        string str1 = JSON.Dump(displayedFrontEndDialogsIndex, EncodeOptions.NoTypeHints);
        string str2 = JSON.Dump(displayedBattleDialogsIndex, EncodeOptions.NoTypeHints);
        PlayerPrefs.SetString("FRONTEND_DIALOG", str1);
        PlayerPrefs.SetString("BATTLE_DIALOG", str2);
    }

    public static bool ShouldDisplayFrontEndDialog(int id)
    {
        // An id counts as shown once it is a key, whatever its value; an unknown id returns true.
        return !DialogService.LocalInstance.displayedFrontEndDialogsIndex.ContainsKey(id);
    }

    public static bool ShouldDisplayBattleDialog(int id)
    {
        return !DialogService.LocalInstance.displayedBattleDialogsIndex.ContainsKey(id);
    }

    public static void MarkFrontEndDialogAsDisplayed(int id)
    {
        DialogService.LocalInstance.displayedFrontEndDialogsIndex[id] = true;
        // Saving on every mark stores the change without waiting for OnApplicationQuit.
        DialogService.LocalInstance.SaveValues();
    }

    public static void MarkBattleDialogAsDisplayed(int id)
    {
        DialogService.LocalInstance.displayedBattleDialogsIndex[id] = true;
        DialogService.LocalInstance.SaveValues();
    }

    /// <summary>
    /// Only the stored prefs are deleted; the in-memory dictionaries are left as they are, so a
    /// later mark or quit writes them back.
    /// </summary>
    public static void ClearValues()
    {
        PlayerPrefs.DeleteKey("FRONTEND_DIALOG");
        PlayerPrefs.DeleteKey("BATTLE_DIALOG");
    }
}
